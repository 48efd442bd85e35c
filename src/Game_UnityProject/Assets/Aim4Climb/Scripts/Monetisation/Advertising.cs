/*
 * Declares the shared advertising model: serializable per-platform collections of
 * AdvertisingProvider assets, a ScriptableObject of debug switches and ad unit settings, and the
 * abstract provider that each ad network implements. Providers hand out Banner, Interstitial and
 * Video objects whose State setters drive their events. Setting an Interstitial or Video to
 * Finished raises its Finished event, and a Video only reports AwardUser after Skipped(false) once
 * it is past Showing.
 */
using System;
using MelriLor.Core;
using MelriLor.Core.Collections;
using MelriLor.Core.Settings;
using UnityEngine;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Closed, non-generic subclasses give Unity's serializer a concrete type, since it does not
    /// store open generic types in fields.
    /// </summary>
    [Serializable]
    public class SinglePlatformCollection_Providers : SinglePlatformCollection<AdvertisingProvider> {}

    [Serializable]
    public class PlatformSpecificCollection_Providers : PlatformSpecificCollection<SinglePlatformCollection_Providers, AdvertisingProvider> {}

    /// <summary>
    /// Flags for forcing each ad type on or off, plus the ad unit strings; the Enable and Disable
    /// flags are independent fields, so nothing here stops both being set for the same ad type.
    /// </summary>
    public class AdvertisingDebugSettings : ScriptableObject
    {
        public bool EnableBannersImmediately;
        public bool EnableInterstitialsImmediately;
        public bool EnableVideosImmediately;
        
        public bool EnableKiipImmediately;
        
        public bool EnableUnlimitedVideos;

        public bool EnableDebugFyberSettings;

        public bool DisableBanners;
        public bool DisableInterstitials;
        public bool DisableVideos;
        
        /// <summary>
        /// Each ConfigValueMetaData attribute pairs a provider label with a key string, and the
        /// Default label pairs with an empty string.
        /// </summary>
        [ConfigValueMetaData("Default", "")]
        [ConfigValueMetaData("Admob", "ADMOB_PHONE_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("Millenial", "MILLENIAL_PHONE_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("HTML", "HTML_PHONE_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("MRAID", "MRAID_PHONE_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("iAd", "IAD_PHONE_BANNER_AD_UNIT_ID")]
        public string PhoneBannerAd;

        [ConfigValueMetaData("Default", "")]
        [ConfigValueMetaData("Admob", "ADMOB_TABLET_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("Millenial", "MILLENIAL_TABLET_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("HTML", "HTML_TABLET_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("MRAID", "MRAID_TABLET_BANNER_AD_UNIT_ID")]
        [ConfigValueMetaData("iAd", "IAD_TABLET_BANNER_AD_UNIT_ID")]
        public string TabletBannerAd;
        
        /// <summary>
        /// Compared with the banner fields, the interstitial lists add Chartboost and Playhaven
        /// labels and drop iAd.
        /// </summary>
        [ConfigValueMetaData("Default", "")]
        [ConfigValueMetaData("Admob", "ADMOB_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Chartboost", "CHARTBOOST_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Millenial", "MILLENIAL_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("HTML", "HTML_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("MRAID", "MRAID_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Playhaven", "PLAYHAVEN_PHONE_INTERSTITIAL_AD_UNIT_ID")]
        public string PhoneInterstitialAd;

        [ConfigValueMetaData("Default", "")]
        [ConfigValueMetaData("Admob", "ADMOB_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Chartboost", "CHARTBOOST_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Millenial", "MILLENIAL_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("HTML", "HTML_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("MRAID", "MRAID_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        [ConfigValueMetaData("Playhaven", "PLAYHAVEN_TABLET_INTERSTITIAL_AD_UNIT_ID")]
        public string TabletInterstitialAd;
    }

    /// <summary>
    /// Abstract base that each ad network's ScriptableObject asset extends; every member is
    /// abstract except IsAvailable, which returns true unless overridden.
    /// </summary>
    public abstract class AdvertisingProvider : ScriptableObject
    {
        /// <summary>
        /// Interstitial is ready to be shown
        /// </summary>	
        public abstract event Action InterstitialReady;
        /// <summary>
        /// The video is ready to be shown
        /// </summary>	
        public abstract event Action VideoReady;
       
        /// <summary>
        /// Occurs when an ad is closed.
        /// </summary>
        public abstract event Action VideoClosed;

        /// <summary>
        /// Rewards the user with this amount and type for watching the video
        /// </summary>			
        public abstract event Action<string, string, int> RewardedVideoRewarded;

        /// <summary>
        /// Occurs when the offerwall has transitioned fully onscreen, should allow the game to pause for example
        /// </summary>
        public abstract event Action OfferwallOpened;

        /// <summary>
        /// Occurs when the offerwall has transitioned fully offscreen, the user is back in the game
        /// </summary>
        public abstract event Action OfferwallClosed;

        /// <summary>
        /// The amount of resources awarded by the offerwall.
        /// </summary>
        public abstract event Action<int, int> OfferwallAdCredited;


        /// <summary>
        /// Startup the advertising provider.
        /// </summary>
        public abstract void StartSession();

        /// <summary>
        /// Stop the advertising provider, usually called when the application is being quit
        /// </summary>
        public abstract void EndSession();

        public abstract string GetVersion();

        /// <summary>
        /// The Banner, Interstitial and Video base classes returned here have Show methods that do
        /// nothing or return false, so real display comes only from subclasses that override them.
        /// </summary>
        public abstract Banner GetBanner(Banner.AdPosition position, string placementId);

        /// <summary>
        /// CacheInterstitial and CacheVideo report through a CacheAdResponse, while the
        /// InterstitialReady and VideoReady events announce a loaded ad.
        /// </summary>
        public abstract CacheAdResponse CacheInterstitial(string placementId);
        
        public abstract Interstitial GetInterstitial();

        public abstract bool CanRequestVideos();

        public abstract CacheAdResponse CacheVideo(string placementId);

        public abstract Video GetVideo(string placementId);

        /// <summary>
        /// Shows the offerwall
        /// </summary>
        /// <param name="placementId">The placement to attempt to show.</param>
        public abstract bool ShowOfferwall(string placementId = null);

        /// <summary>
        /// Loads the amount of offer credits that we should have
        /// </summary>
        public abstract void LoadOfferCredits();


        // Advertising Functionality
        public virtual bool IsAvailable() { return true; }

        public abstract bool IsOfferwallAvailable();

        public abstract void SetUserId(string userId);
    }

    public class Banner
    {
        public enum AdSize
        {
            Size_320x50,
            Size_300x250,
            Size_728x90,
            Size_160x600,
        }

        public enum AdState
        {
            Invalid,
            Loading,
            Ready,
            Showing,
            Hidden
        }

        public enum AdPosition
        {
            TopLeft,
            TopCenter,
            TopRight,
            BottomLeft,
            BottomCenter,
            BottomRight
        }
        /// <summary>
        /// Raised only from the Height setter, and only when the new value differs from the stored
        /// one.
        /// </summary>
        public event Action<Banner> HeightChanged;

        private float m_height;
        public float Height {
            get { return m_height; }

            set {
                // Exact float comparison: setting 50 and then 50 again raises HeightChanged only
                // for the first change.
                if (m_height != value)
                {
                    m_height = value;
                    if (HeightChanged != null)
                    {
                        HeightChanged(this);
                    }
                }
            }
        }

		public string Provider { get; protected set; }

		public string Error { get; protected set; }
		public bool Clicked { get; protected set; }

		public bool TestAd { get; protected set; }

		/// <summary>
		/// Unlike the other properties, this setter is public, so code outside Banner and its
		/// subclasses can move a banner between states.
		/// </summary>
		public AdState State { get; set; }

		public AdPosition Position { get; protected set; }

		public Banner(AdPosition position, bool testAds)
		{
			TestAd = testAds;
			// m_height already defaults to 0, so this assignment never raises HeightChanged; a
			// banner only notifies once a provider sets a non-zero height.
			Height = 0;
		    Position = position;
			State = AdState.Invalid;
		}

		public virtual void Show()
		{
		}

		public virtual void Hide()
		{
		}

		public virtual void Refresh()
		{
		}

		/// <summary>
		/// The base Show, Hide, Refresh and Destroy do nothing; only OnClicked records state, and
		/// nothing in this class sets Clicked back to false.
		/// </summary>
		public virtual void OnClicked()
		{
		    Clicked = true;
		}

		public virtual void Destroy()
		{
		}
    }

    public class Interstitial
    {
        /// <summary>
        /// Raised by OnStateChanged each time State is assigned Finished, including a repeated
        /// assignment of Finished, because the setter does not compare values.
        /// </summary>
        public event Action<Interstitial> Finished;

        public enum AdState
        {
            Invalid,
            Loading,
            Ready,
            Showing,
            Shown,
            Finished
        }

        private AdState m_state;
        public AdState State
        {
            get { return m_state; }
            set
            {
                m_state = value;
                OnStateChanged();
            }
        }

        public string PlacementId { get; protected set; }

		public string Provider { get; protected set; }

		public string Error { get; protected set; }
		public bool Clicked { get; protected set; }

		public bool TestAd { get; protected set; }

		public Interstitial()
		{
			// Goes through the setter, but Invalid matches no case in OnStateChanged, so nothing
			// is raised.
			State = AdState.Invalid;
		}

		/// <summary>
		/// The base returns false; a subclass must override this to display an ad.
		/// </summary>
		public virtual bool Show()
		{
			return false;
		}

		public virtual void OnClicked()
		{
		    Clicked = true;
		}

		public virtual void Destroy()
		{
		}

		private void OnStateChanged()
        {
            // Only Finished has a case; every other state is stored without side effects.
            switch (State)
            {
                case AdState.Finished:
                    if (Finished != null)
                    {
                        Finished(this);
                    }
                    break;
            }
        }
    }

    public class Video
    {
        public event Action<Video> Finished;

        public enum AdState
        {
            Invalid,
            Loading,
            Ready,
            Showing,
            Shown,
            Finished
        }

        private AdState m_state;
        public AdState State
        {
            get { return m_state; }
            set
            {
                m_state = value;
                OnStateChanged();
            }
        }

        public string PlacementId { get; set; }
		public string Provider { get; protected set; }

		public string Error { get; protected set; }

		public bool TestAd { get; protected set; }

        /// <summary>
        /// True only between Skipped(false) and the next assignment of Invalid, Loading, Ready or
        /// Showing; assigning Shown or Finished leaves it unchanged.
        /// </summary>
        public bool AwardUser { get; protected set; }

		public Video()
		{
			State = AdState.Invalid;
		}

		public virtual bool Show()
		{
            return false;
		}

        /// <summary>
        /// Must come after the video reaches Showing, because setting Showing or any earlier state
        /// clears AwardUser again; e.g. Showing, Skipped(false), Finished leaves AwardUser true
        /// when the Finished handlers run.
        /// </summary>
        public virtual void Skipped(bool didSkip)
        {
            AwardUser = !didSkip;
        }

		public virtual void Destroy()
		{
			// Assigning Invalid also resets AwardUser to false through OnStateChanged.
			State = AdState.Invalid;
		}

		private void OnStateChanged()
        {
            switch (State)
            {
                // These cases fall through to one break, so any state before completion withdraws
                // a reward granted earlier.
                case AdState.Invalid:
                case AdState.Loading:
                case AdState.Ready:
                case AdState.Showing:
                    AwardUser = false; 
                    break;
                case AdState.Finished:
                    // Handlers run inside the State setter after m_state is already Finished, so
                    // they see the final AwardUser value.
                    if (Finished != null)
                    {
                        Finished(this);
                    }
                    break;
            }
        }
    }
}
