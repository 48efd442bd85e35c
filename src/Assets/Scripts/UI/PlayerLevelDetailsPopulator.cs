using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's level and the XP towards the next one. Tells its listeners when the level shown goes up.
/// </summary>
public class PlayerLevelDetailsPopulator : MonoBehaviour
{
    [SerializeField]
    private Text m_levelText = null;

    [SerializeField]
    private Text m_xpText = null;

    [SerializeField]
    private Image m_xpFill = null;

    public event Action<PlayerLevel> LeveledUp;

    private PlayerLevel m_playerLevel = null;

    private void OnEnable()
    {
        m_playerLevel = ManagerCollection.Get<PlayerLevel>();
        if (m_playerLevel != null)
        {
            m_playerLevel.XpAdded += OnXpAdded;
        }
    }

    private void OnDisable()
    {
        if (m_playerLevel != null)
        {
            m_playerLevel.XpAdded -= OnXpAdded;
        }
    }

    private void OnXpAdded(PlayerLevel playerLevel)
    {
        Populate();
    }

    public void Populate()
    {
        PlayerLevel playerLevel = m_playerLevel != null ? m_playerLevel : ManagerCollection.Get<PlayerLevel>();
        if (playerLevel == null)
        {
            return;
        }

        int unspentXp;
        int requiredXp;
        int level = playerLevel.DetermineLevel(out unspentXp, out requiredXp);

        if (m_levelText != null)
        {
            m_levelText.text = level.ToStringStandard();
        }

        if (m_xpText != null)
        {
            m_xpText.text = requiredXp > 0 ? string.Format("{0}/{1}", unspentXp.ToStringStandard(), requiredXp.ToStringStandard()) : "MAX";
        }

        if (m_xpFill != null)
        {
            m_xpFill.fillAmount = requiredXp > 0 ? Mathf.Clamp01((float)unspentXp / requiredXp) : 1f;
        }

        // A level the player hasn't seen yet: remember it and let the listeners show the level up
        if (level > playerLevel.ViewedLevel)
        {
            playerLevel.ViewedLevel = level;
            playerLevel.ViewedXP = playerLevel.TotalXP;
            playerLevel.ViewedLevelUp = false;

            if (LeveledUp != null)
            {
                LeveledUp(playerLevel);
            }
        }
    }
}
