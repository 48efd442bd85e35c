/*
 * A popup that plays a sound when it opens and closes, and shows how many daily leaderboard
 * rewards were passed to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsPopup : Popup
{
    [SerializeField] Text m_dailyRewardCount = default;

    protected override void Awake()
    {
        base.Awake();

        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public override void Close()
    {
        base.Close();

        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public void Populate(List<LeaderboardDailyReward> rewards)
    {
        // Only the list's count is displayed, not the reward entries themselves; a null list would
        // throw here.
        m_dailyRewardCount.SetText(rewards.Count.ToString());
    }
}
