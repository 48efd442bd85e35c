using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The graphics of a room (or of the parts shared by all rooms) that take the location's tint.
/// </summary>
public class RoomMaterials
{
    private List<Graphic> m_graphics = new List<Graphic>();
    private List<Color> m_baseColors = new List<Color>();

    public void AddInTransform(GameObject root)
    {
        if (root != null)
        {
            AddInTransform(root.transform);
        }
    }

    public void AddInTransform(Transform root)
    {
        if (root == null)
        {
            return;
        }

        Graphic[] graphics = root.GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            if (!m_graphics.Contains(graphics[i]))
            {
                m_graphics.Add(graphics[i]);
                m_baseColors.Add(graphics[i].color);
            }
        }
    }

    /// <summary>Tints every graphic: its own colour times the tint.</summary>
    public void SetTint(Color tint)
    {
        for (int i = 0; i < m_graphics.Count; i++)
        {
            if (m_graphics[i] == null)
            {
                continue;
            }

            Color baseColor = m_baseColors[i];
            m_graphics[i].color = new Color(baseColor.r * tint.r, baseColor.g * tint.g, baseColor.b * tint.b, baseColor.a * tint.a);
        }
    }
}
