// Stand-in for the maker's ads SDK (MelriLor.Advertising): no ad network is linked. A placement's video is always
// available and completes when shown; the offerwall is there and opens. Completed offers are credited as the offer
// network's server does, through the backend: a message to the player (PCubed stand-in) holding the gems, which the
// game's inbox claims. Only a test's own call (TestCompleteOffers) completes offers; nothing else gives credits.
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.AppServer;
using MelriLor.PCubed.Services;

namespace MelriLor.Advertising
{
    /// <summary>
    /// The game's entry to ads: rewarded videos by placement, and the offerwall.
    /// </summary>
    public static class Advertising
    {
        private static readonly Dictionary<string, Video> s_videos = new Dictionary<string, Video>();
        private static int s_uncreditedOffers;

        /// <summary>Whether the offerwall has been opened.</summary>
        public static bool OfferwallOpen { get; private set; }

        /// <summary>A test's own call: the player completes offers on the offerwall worth these credits (gems).</summary>
        public static void TestCompleteOffers(int credits)
        {
            s_uncreditedOffers += credits;
        }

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
            return true;
        }

        public static bool ShowOfferwall(string placementId = null)
        {
            OfferwallOpen = true;
            Log.Info("Advertising | Offerwall opened (placement {0})", placementId);
            return true;
        }

        // The offers completed since the last load are credited to the signed-in player through the backend
        public static void LoadOfferCredits()
        {
            User user = CoreObjectManager.ServiceManager?.GetService<UserService>()?.CurrentUser;
            if (s_uncreditedOffers <= 0 || user == null)
            {
                Log.Debug("Advertising | No offerwall credits to load");
                return;
            }

            var data = new Dictionary<string, object>
            {
                ["title"] = "OFFERWALL_CREDITS_TITLE",
                ["LocaliseMessage"] = "Yes",
                ["PremiumCurrency"] = s_uncreditedOffers,
                ["AutoClaim"] = "Yes"
            };
            PCubedBackend.AddMessage(new Message(null, Message.MessageRecipientType.User, user.PCubedID, data) { MessageType = (int)InboxMessageType.CustomerSupport });
            Log.Info("Advertising | Offerwall credited {0} gems", s_uncreditedOffers);
            s_uncreditedOffers = 0;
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
