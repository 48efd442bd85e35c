using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner naming a dungeon location, with that location's emblem.
/// </summary>
public class MonsterCollectionDungeonBanner : MonoBehaviour
{
    [SerializeField]
    private Text m_locationNameText = null;

    [SerializeField]
    private Image m_emblemImage = null;

    [SerializeField]
    private List<Sprite> m_locationEmblems = new List<Sprite>();

    public void Initialise(int locationIndex)
    {
        if (m_locationNameText != null)
        {
            m_locationNameText.SetLocalisedText(LocalisationStrings.GetLocationName(locationIndex));
        }

        if (m_emblemImage != null && locationIndex >= 0 && locationIndex < m_locationEmblems.Count)
        {
            m_emblemImage.sprite = m_locationEmblems[locationIndex];
        }
    }
}
