using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A class for displaying the inner chest corresponding to the type of chest given to it.
/// </summary>
public class ChestImagePopulator : MonoBehaviour
{
    /// <summary>
    /// Chest type Color/image pair
    /// </summary>
    [System.Serializable]
    public class ChestImage
    {
        public ChestType Type;
        public Image Image;
    }

    /// <summary>
    /// Collection of chest type color/image pairs
    /// </summary>
    [SerializeField]
    List<ChestImage> m_images;

    /// <summary>
    /// Goes through the collection of chest type/image pairs, showing the image that corresponds to the chest type given and hiding everything else.
    /// </summary>
    /// <param name="type">Chest type</param>
    public void SetChest(ChestType type)
    {
        // Every entry is updated: all entries with a matching type are shown, and if none match,
        // all are hidden.
        for (int i = 0; i < m_images.Count; i++)
        {
            if (m_images[i].Type == type)
            {
                m_images[i].Image.Show();
            }
            else
            {
                m_images[i].Image.Hide();
            }
        }
    }
}
