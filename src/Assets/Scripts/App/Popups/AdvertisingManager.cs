using System;
using System.Collections;
using MelriLor.Advertising;
using MelriLor.Analytics;
using UnityEngine;

/// <summary>
/// Keeps a rewarded video (IVI) cached, plays it, and says whether the player earned the reward.
/// With the restriction that swaps videos for premium currency (ImmediateRewards), the reward needs no video.
/// </summary>
public class AdvertisingManager : MonoBehaviour
{
    public enum AdvertisingMode
    {
        RewardsRequireVideos,
        ImmediateRewards
    }

    public enum VideoAvailability
    {
        NONE,
        FetchingVideo,
        VideoReady,
        NoVideos
    }

    [SerializeField]
    private string m_videoPlacementId = "IVI";

    [SerializeField]
    private float m_fetchTimeoutSeconds = 10f;

    private VideoAvailability m_videoAvailability = VideoAvailability.NONE;
    private Video m_cachedVideo = null;
    private float m_fetchTimeRemaining = 0f;
    private bool m_isPlaying = false;
    private bool m_isEntitledToReward = false;

    public event Action<VideoAvailability> OnVideoAvailabilityChanged;

    public AdvertisingMode Mode
    {
        get
        {
            RestrictionsDefinition restrictions = GetRestrictions();
            return restrictions != null && restrictions.ReplaceIVIWithPremiumCurrency ? AdvertisingMode.ImmediateRewards : AdvertisingMode.RewardsRequireVideos;
        }
    }

    public VideoAvailability CurrentVideoAvailability
    {
        get { return m_videoAvailability; }
    }

    public Video CachedVideo
    {
        get { return m_cachedVideo; }
    }

    public bool IsPlaying
    {
        get { return m_isPlaying; }
    }

    public bool IsEntitledToReward
    {
        get { return m_isEntitledToReward; }
    }

    private void Start()
    {
        CacheVideo();
    }

    private void Update()
    {
        if (m_videoAvailability != VideoAvailability.FetchingVideo)
        {
            return;
        }

        Video video = Advertising.GetVideo(m_videoPlacementId);
        if (video != null)
        {
            m_cachedVideo = video;
            SetAvailability(VideoAvailability.VideoReady);
            return;
        }

        m_fetchTimeRemaining -= Time.unscaledDeltaTime;
        if (m_fetchTimeRemaining <= 0f)
        {
            DKCLog.Warning("AdvertisingManager | Timed out fetching a video");
            SetAvailability(VideoAvailability.NoVideos);
        }
    }

    /// <summary>Makes sure a video is cached; shouldCacheVideo false drops the one held (e.g. once used) for a fresh one.</summary>
    public void CacheVideo(bool shouldCacheVideo = true)
    {
        if (!shouldCacheVideo)
        {
            m_cachedVideo = null;
        }

        if (m_cachedVideo != null && m_cachedVideo.State == Video.AdState.Ready)
        {
            SetAvailability(VideoAvailability.VideoReady);
            return;
        }

        m_cachedVideo = null;

        RestrictionsDefinition restrictions = GetRestrictions();
        if (restrictions != null && !restrictions.EnableIncentives)
        {
            SetAvailability(VideoAvailability.NoVideos);
            return;
        }

        if (Advertising.CacheVideo(m_videoPlacementId) == CacheAdResponse.Unavailable)
        {
            SetAvailability(VideoAvailability.NoVideos);
            return;
        }

        m_fetchTimeRemaining = m_fetchTimeoutSeconds;
        SetAvailability(VideoAvailability.FetchingVideo);
    }

    /// <summary>Plays the cached video (waiting for one being fetched); IsEntitledToReward tells the outcome.</summary>
    public IEnumerator WatchVideoRoutine()
    {
        m_isEntitledToReward = false;
        bool immediateRewards = Mode == AdvertisingMode.ImmediateRewards;

        if (!immediateRewards && m_cachedVideo == null)
        {
            if (m_videoAvailability != VideoAvailability.FetchingVideo)
            {
                CacheVideo();
            }

            while (m_videoAvailability == VideoAvailability.FetchingVideo)
            {
                yield return null;
            }
        }

        bool watched = false;
        if (m_cachedVideo != null && m_cachedVideo.State == Video.AdState.Ready)
        {
            Video video = m_cachedVideo;
            m_isPlaying = true;
            if (video.Show())
            {
                while (video.State == Video.AdState.Showing || video.State == Video.AdState.Shown)
                {
                    yield return null;
                }
                watched = video.State == Video.AdState.Finished && video.AwardUser;
            }
            m_isPlaying = false;

            // A video plays once: the next one has to be cached again.
            m_cachedVideo = null;
            SetAvailability(VideoAvailability.NONE);
        }

        m_isEntitledToReward = watched || immediateRewards;

        if (watched)
        {
            Analytics.Event("IVICompleted").AddString("Placement", m_videoPlacementId).Send();
        }

        DKCLog.Log("AdvertisingManager | Video watched: {0}, entitled to reward: {1}", watched, m_isEntitledToReward);
    }

    public void ShowOfferwall()
    {
        Advertising.ShowOfferwall();
    }

    private void SetAvailability(VideoAvailability availability)
    {
        if (m_videoAvailability == availability)
        {
            return;
        }

        m_videoAvailability = availability;
        if (OnVideoAvailabilityChanged != null)
        {
            OnVideoAvailabilityChanged(availability);
        }
    }

    private static RestrictionsDefinition GetRestrictions()
    {
        RestrictionsManager restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
        return restrictionsManager != null ? restrictionsManager.Restrictions : null;
    }
}
