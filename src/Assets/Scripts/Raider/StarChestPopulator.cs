/*
 * Shows a star wallet's progress toward a chest and a countdown to the wallet's unlock time.
 * ShowSpinner and Populate switch between the loading and populated views; Populate sets the chest
 * sprite and count text and starts the timer coroutine once. The coroutine ticks every second
 * against server time and hides the timer text when the unlock time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class StarChestPopulator : MonoBehaviour {

    [SerializeField] private Text m_countText = null;
    [SerializeField] private GameObject m_spinner = null;
    [SerializeField] [FormerlySerializedAs("m_chestGraphics")] private GameObject m_populatedState = null;

    [SerializeField] private Image m_chestImage = null;
    [SerializeField] private Text m_timerText = null;

    private Chest m_chest = null;
    private StarWallet m_wallet = null;    

    Coroutine m_updateLockTimerCoroutine = null;    

    void OnEnable()
    {
        // A deactivated GameObject stops its coroutines, so clearing the handle lets the next
        // Populate start a new timer.
        m_updateLockTimerCoroutine = null;
    }

    public void ShowSpinner()
    {
        m_spinner.SetActive(true);
        m_populatedState.SetActive(false);
    }

    public void Populate(StarWallet wallet, Chest chest)
    {
        m_spinner.SetActive(false);
        m_populatedState.SetActive(true);

        m_wallet = wallet;
        if(chest != null)
        {
            m_chestImage.sprite = ManagerCollection.Get<ChestManager>().Visuals.GetClosedSpriteForChestType(chest.Definition.Type);
            // Rounds the cost up, so a PurchaseCost of 49.2 shows as "value/50".
            double targetCount = System.Math.Ceiling(chest.Definition.PurchaseCost);
            m_countText.SetText(string.Format("{0}/{1}", m_wallet.Value, targetCount.CurrencyToString(0)));
        }
        else { 
            m_chestImage.sprite = ManagerCollection.Get<ChestManager>().Visuals.GetClosedSpriteForChestType(ChestType.None);
            // With no chest, the type-None sprite is used and the target shows as "???".
            m_countText.SetText(string.Format("{0}/???", m_wallet.Value));
        }

        // The handle check keeps repeated Populate calls from starting extra timers.
        if (m_updateLockTimerCoroutine == null && m_wallet != null)
        {
            m_updateLockTimerCoroutine = StartCoroutine(UpdateLockTimerCoroutine());
        }
    }

    IEnumerator UpdateLockTimerCoroutine()
    {
        long lastUpdateSeconds = 0;
        bool active = false;
        while (true)
        {
            if (m_wallet != null)
            {
                System.DateTime unlockDate = m_wallet.UnlockDate;
                System.DateTime serverTime = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<MelriLor.PCubed.Services.TimeService>().ComputedCurrentServerTime;
                System.TimeSpan timeUntilUnlock = unlockDate - serverTime;

                if (timeUntilUnlock.Ticks > 0)
                {
                    // Whole seconds left, floored: 90.7 seconds gives 90.
                    long timeSeconds = Mathf.FloorToInt((float)timeUntilUnlock.TotalSeconds);
                    // The text is rewritten only when the whole second changes or the timer was
                    // hidden, so a tick at 90.2 after 90.7 leaves it unchanged.
                    if (!active || lastUpdateSeconds != timeSeconds)
                    {
                        active = true;
                        lastUpdateSeconds = timeSeconds;
                        string timeString = timeUntilUnlock.TimeToString(0);
                        m_timerText.SetText(timeString);
                    }

                }
                else
                {
                    active = false;
                }
            }

            // Runs on every tick, so the text also stays hidden while the wallet is null.
            m_timerText.gameObject.SetActive(active);
            yield return new WaitForSeconds(1.0f);
        }
    }
}
