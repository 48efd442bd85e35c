/*
 * Plays a trophy animation and sound when an environment earns a trophy. It cancels the display
 * when a section is entered, a popup opens, a prestige visual pass runs or the environment changes
 * away from the one shown. Initialise subscribes to those events and builds the trigger hash table
 * indexed by rarity, and Shutdown removes the same handlers. The animator is disabled when an
 * animation completes, so cancelling fires the Cancel trigger only while it is still enabled.
 */
using Clicker.Core;
using MelriLor;
using UnityEngine;

public class TrophyEarnedDisplay : MonoBehaviour, IInitialised, IAnimationStateCompleteListener
{
    private const int INVALID_INDEX = -1;

    [SerializeField] private OnDemandAnimator m_trophiesAnimator;

    private int[] m_trophyAnimationIds = null;
    private int m_cancelId = 0;

    /// <summary>
    /// Environment whose trophy is on screen, or INVALID_INDEX when nothing is shown.
    /// </summary>
    private int m_displayingForEnvironmentIndex = INVALID_INDEX;

    public void Initialise()
    {
        ManagerCollection.Get<TrophyManager>().OnTrophyEarned += HandleTrophyEarned;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered += OnSectionEntered;
        // Popup openings reuse the section handler because both pass a PopupType.
        ManagerCollection.Get<SceneTransitionManager>().OnPopupShown += OnSectionEntered;

        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass += OnPrestige;
        EnvironmentManager.Instance.OnEnvironmentIndexChanged += OnEnvironmentChanged;

        // Indexed by the integer value of CurrencyGeneratorRarity, so the order must follow the
        // enum values. Slot 0 holds 0, which HandleTrophyEarned treats as having no animation.
        m_trophyAnimationIds = new int[]
        {
            0,                                                                                          // None
            Animator.StringToHash(CurrencyGeneratorRarity.Silver.ToString()),                            // Silver
            Animator.StringToHash(CurrencyGeneratorRarity.Gold.ToString()),                              // Gold
            Animator.StringToHash(CurrencyGeneratorRarity.Platinum.ToString()),                          // Platinum
        };

        m_cancelId = Animator.StringToHash("Cancel");
    }

    public void Shutdown()
    {
        ManagerCollection.Get<TrophyManager>().OnTrophyEarned -= HandleTrophyEarned;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered -= OnSectionEntered;
        ManagerCollection.Get<SceneTransitionManager>().OnPopupShown -= OnSectionEntered;

        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass -= OnPrestige;
        EnvironmentManager.Instance.OnEnvironmentIndexChanged -= OnEnvironmentChanged;
}

    private void HandleTrophyEarned(CurrencyGeneratorGroup currencyGeneratorGroup, CurrencyGeneratorRarity upgradedRoomRarity, CurrencyGeneratorRarity lowestRarityInEnv)
    {
        // Returns when the upgraded room's rarity is below the environment's lowest. Otherwise the
        // lowest rarity chooses the animation, so a lowest rarity of Gold uses index 2 and the
        // Gold trigger.
        if (upgradedRoomRarity < lowestRarityInEnv)
        {
            return;
        }

        int rarityIndex = (int)lowestRarityInEnv;
        if(rarityIndex < m_trophyAnimationIds.Length
            && m_trophyAnimationIds[rarityIndex] != default(int))
        {
            // Stale triggers are cleared first so only the new one fires.
            ResetTriggers();
            m_trophiesAnimator.SetTrigger(m_trophyAnimationIds[rarityIndex]);
            // Consecutive rarities map to consecutive sound keys from a fixed base.
            int sfxIndex = 830 + rarityIndex;
            ManagerCollection.Get<SoundManager>().PlaySoundType((SFXAudioKey) sfxIndex);

            // Remembered so OnEnvironmentChanged can cancel the display when the player leaves
            // this environment.
            m_displayingForEnvironmentIndex = currencyGeneratorGroup.Index;
        }
    }

    private void OnSectionEntered(PopupType section)
    {
        CancelAndDisableDisplay();
    }

    private void OnEnvironmentChanged()
    {
        int currentIndex = EnvironmentManager.CurrentEnvironmentIndex;
        // While nothing is displayed the index is -1, so this still cancels, which fires Cancel
        // only if the animator is enabled.
        if(m_displayingForEnvironmentIndex != currentIndex)
        {
            CancelAndDisableDisplay();
        }
    }

    private void OnPrestige()
    {
        CancelAndDisableDisplay();
    }

    private void CancelAndDisableDisplay()
    {
        if (m_trophiesAnimator.IsAnimatorEnabled())
        {
            ResetTriggers();
            m_trophiesAnimator.SetTrigger(m_cancelId);
        }

        // Cleared even when the animator was already off.
        m_displayingForEnvironmentIndex = INVALID_INDEX;
    }

    private void ResetTriggers()
    {
        int numTriggers = m_trophyAnimationIds.Length;
        // Starts at 1 because slot 0 holds no trigger.
        for (int i = 1; i < numTriggers; ++i)
        {
            m_trophiesAnimator.ResetTrigger(m_trophyAnimationIds[i]);
        }
        m_trophiesAnimator.ResetTrigger(m_cancelId);
    }

    public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Disabling the animator here is what makes CancelAndDisableDisplay skip the Cancel
        // trigger for a finished animation.
        m_trophiesAnimator.DisableAnimator();
    }
}
