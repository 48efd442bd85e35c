using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rarity mark of a monster, trap or spell card: one sprite per rarity, hidden for none.
/// </summary>
public class MonsterRarityImage : MonoBehaviour
{
    [Serializable]
    public class RaritySprite
    {
        public Rarity Rarity;
        public Sprite Sprite;
    }

    [SerializeField]
    private Image m_image = null;

    [SerializeField]
    private List<RaritySprite> m_sprites = new List<RaritySprite>();

    public void SetRarity(Rarity rarity)
    {
        Image image = m_image != null ? m_image : GetComponent<Image>();
        if (image == null)
        {
            return;
        }

        Sprite sprite = null;
        for (int i = 0; i < m_sprites.Count; i++)
        {
            if (m_sprites[i].Rarity == rarity)
            {
                sprite = m_sprites[i].Sprite;
                break;
            }
        }

        image.sprite = sprite;
        image.gameObject.SetActive(rarity != Rarity.None);
    }
}
