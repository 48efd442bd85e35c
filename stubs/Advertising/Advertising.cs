using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.Advertising
{
    /// <summary>
    /// The game's entry to ads: rewarded videos by placement, and the offerwall.
    /// No ad network is linked in this build: a placement's video is always available and completes when shown,
    /// and there is no offerwall.
    /// </summary>
    public static class Advertising
    {
        private static readonly Dictionary<string, Video> s_videos = new Dictionary<string, Video>();

        public static CacheAdResponse CacheVideo(string placementId)
        {
            string key = placementId ?? string.Empty;
            Video video;
            if (s_videos.TryGetValue(key, out video) && video.State == Video.AdState.Ready)
            {
                return CacheAdResponse.AlreadyCached;
            }

            s_videos[key] = new AlwaysAvailableVideo(placementId);
            Log.Debug("Advertising | Video cached for placement {0}", placementId);
            return CacheAdResponse.Requested;
        }

        /// <summary>The placement's cached video once it is ready to show, else null.</summary>
        public static Video GetVideo(string placementId)
        {
            Video video;
            if (s_videos.TryGetValue(placementId ?? string.Empty, out video) && video.State == Video.AdState.Ready)
            {
                return video;
            }
            return null;
        }

        public static bool IsOfferwallAvailable()
        {
            return false;
        }

        public static bool ShowOfferwall(string placementId = null)
        {
            Log.Info("Advertising | No offerwall is available (placement {0})", placementId);
            return false;
        }

        public static void LoadOfferCredits()
        {
            Log.Debug("Advertising | No offerwall credits to load");
        }

        private sealed class AlwaysAvailableVideo : Video
        {
            public AlwaysAvailableVideo(string placementId)
            {
                PlacementId = placementId;
                Provider = "None";
                State = AdState.Ready;
            }

            public override bool Show()
            {
                if (State != AdState.Ready)
                {
                    return false;
                }

                State = AdState.Showing;
                Log.Info("Advertising | Video shown for placement {0}", PlacementId);
                Skipped(false);
                State = AdState.Finished;
                return true;
            }
        }
    }
}
