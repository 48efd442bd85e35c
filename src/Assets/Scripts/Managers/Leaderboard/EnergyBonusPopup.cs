using System.Collections;
using UnityEngine;

/// <summary>
/// Shown once the player has earned every key their energy allows: collecting gives the energy bonus chest
/// (once per refill).
/// </summary>
public class EnergyBonusPopup : Popup
{
    private bool m_isCollected = false;

    private void OnEnable()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    /// <summary>Collect button: gives the bonus chest and shows what it held.</summary>
    public void _Collect()
    {
        if (m_isCollected)
        {
            return;
        }
        m_isCollected = true;

        EnergyManager energy = ManagerCollection.Get<EnergyManager>();
        Chest chest = energy.HasCollectedBonus ? null : ManagerCollection.Get<ChestManager>().MakeChest(energy.BonusChestId);
        energy.MarkBonusCollected();

        if (chest == null)
        {
            DKCLog.Warning("EnergyBonusPopup: no bonus chest to give ('{0}')", energy.BonusChestId);
        }
        StartCoroutine(CollectRoutine(chest));
    }

    // The chest's summary shows over this popup, which closes once the summary has: whoever waits for this popup to
    // close (the PvP flow, before it returns to the hub) waits for the summary too
    private IEnumerator CollectRoutine(Chest chest)
    {
        if (chest != null)
        {
            yield return StartCoroutine(ManagerCollection.Get<ChestRewardManager>().ObtainChestRoutine(chest, EconomyTracking.Context.PvP_Event));
        }
        CloseNow();
    }

    /// <summary>The back button collects too, so the bonus is not lost.</summary>
    public override bool BackPressed()
    {
        _Collect();
        return true;
    }
}
