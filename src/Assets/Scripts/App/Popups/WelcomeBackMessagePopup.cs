/*
 * Popup that plays the generic open sound when created and again after closing. Populate fills the
 * message with time away and earnings, and the reward line with earnings after an inline image
 * tag.
 */
using MelriLor;
using MelriLor.UI;
using UnityEngine;

public class WelcomeBackMessagePopup : Popup
{
    [SerializeField] private SmartText m_messageText;
    [SerializeField] private SmartText m_rewardText;

    protected override void Awake()
    {
        base.Awake();

        var soundManager = ManagerCollection.Get<SoundManager>();
        soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public override void Close()
    {
        base.Close();

        var soundManager = ManagerCollection.Get<SoundManager>();
        soundManager.PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public void Populate(Profile.AwayEarnings awayEarnings)
    {
        // The parameter order, time then earnings, must match the localised message's
        // placeholders.
        m_messageText.SetLocalisedTextParams(new object[] { awayEarnings.timeAway.TimeToString(), awayEarnings.earnings.CurrencyToString(2) });
        m_rewardText.SetText("<img=soft/>" + awayEarnings.earnings.CurrencyToString(2));
    }
}
