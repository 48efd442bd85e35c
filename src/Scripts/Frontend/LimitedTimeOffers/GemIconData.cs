using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icon of each gem pack in the store, by store product identifier.
/// </summary>
[CreateAssetMenu(fileName = "GemIconData", menuName = "DKC/Store/GemIconData")]
public class GemIconData : ScriptableObject
{
    [Serializable]
    public class GemIcon
    {
        public string ProductId;
        public Sprite Icon;
    }

    [SerializeField]
    private List<GemIcon> m_icons = new List<GemIcon>();

    [SerializeField]
    private Sprite m_defaultIcon;

    public Sprite GetGemIcon(string productId)
    {
        for (int i = 0; i < m_icons.Count; i++)
        {
            if (m_icons[i].ProductId == productId)
            {
                return m_icons[i].Icon;
            }
        }

        return m_defaultIcon;
    }
}
