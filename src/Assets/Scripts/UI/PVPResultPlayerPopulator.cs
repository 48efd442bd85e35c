/*
 * Fills one player's side of a PvP result from a Result value: name, power level, score, level
 * emblem and subscriber crown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.UI;

public class PVPResultPlayerPopulator : MonoBehaviour
{
    public struct Result
    {
        public bool IsLocal;
        public bool IsAttacker;
        public string Name;
        public string MonsterID;
        public int PowerLevel;
        public int PlayerLevel;
        public int Score;
        public int Casualties;
        public int TotalSent;
        public int Location;
        public bool IsSubscribed;
    }

    [SerializeField]
    Text m_nameText;

    [SerializeField]
    SmartText m_powerLevelText;

    [SerializeField]
    Text m_scoreText;

    [SerializeField]
    Sprite[] m_levelEmblems;

    [SerializeField]
    Image m_levelEmblemImage;

    [SerializeField]
    GameObject m_raidCrown;

    public void Populate(Result entry, int opponentScore)
    {
        // The name label is optional. The local player shows the stored PvP name, falling back to
        // the localised "you" text. Other players show their own name, or the anonymous text when
        // it is empty.
        if (m_nameText != null)
        {
            if (entry.IsLocal)
            {
                m_nameText.SetText((string)KeyValueStorage.GetValue("dkc.pvp.name", Singleton<Localisation>.Instance.Translate("PVP_DEFENSE_RESULTS_YOU")));
            }
            else if (String.IsNullOrEmpty(entry.Name))
            {
                m_nameText.SetText(Singleton<Localisation>.Instance.Translate("PVP_ANONYMOUS"));
            }
            else
            {
                m_nameText.SetText(entry.Name);
            }
        }

        m_powerLevelText.SetText(string.Format("<img=power_level/> {0}", entry.PowerLevel.ToStringStandard()));

        m_scoreText.SetText(entry.Score.ToString());
        // Level 1 maps to the first emblem. Levels past the end of the array clamp to the last
        // emblem, and zero or negative levels clamp to the first.
        int spriteIndex = Mathf.Clamp(entry.PlayerLevel - 1, 0, m_levelEmblems.Length - 1);

        m_levelEmblemImage.sprite = m_levelEmblems[spriteIndex];

        m_raidCrown.SetVisible(entry.IsSubscribed);
    }
}
