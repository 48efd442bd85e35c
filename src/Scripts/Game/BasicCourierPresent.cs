/// <summary>
/// Courier present that plays a chest sound matching its reward when tapped.
/// </summary>
public class BasicCourierPresent : CourierPresent
{
    public override void PresentTapped()
    {
        base.PresentTapped();

        RewardManager rm = ManagerCollection.Get<RewardManager>();
        RewardDefinition definition = rm.FindReward(m_definition.RewardID);
        // Soft currency is checked first, so a reward with both plays the soft chest sound; a
        // reward with neither plays no chest sound.
        if (definition.SoftCurrencyMinutesMin > 0)
        {
            m_boxSoundController.PlaySound(SFXAudioKey.Presents_Courier_ChestFall_Soft);
        }
        else if (definition.PremiumCurrencyMin > 0)
        {
            m_boxSoundController.PlaySound(SFXAudioKey.Presents_Courier_ChestFall_Premium);
        }
    }
}
