/*
 * Tints an Image through its own copy of the material rather than through Image.color. Awake moves
 * the Image's colour into m_color and sets the Image to white, and Update pushes m_color to the
 * material whenever any channel changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorChanger : MonoBehaviour
{
    [SerializeField] private Color m_color = Color.white;
    private Image m_image;
    private Material m_material;
    private Color m_lastColor = Color.black;
    private void Awake()
    {
        m_image = GetComponent<Image>();
        m_material = new Material(m_image.material);
        m_image.material = m_material;
        m_color = m_image.color;
        m_image.color = Color.white;
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        m_material.color = m_color;
        m_lastColor = m_color;
    }
    private void Update()
    {
        if (m_color.r != m_lastColor.r
            || m_color.g != m_lastColor.g
            || m_color.b != m_lastColor.b
            || m_color.a != m_lastColor.a)
        {
            UpdateMaterial();
        }
    }
}
