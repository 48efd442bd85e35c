/*
 * Manages the game's volume channels and a few global audio reactions. Awake builds master, music
 * and SFX volume controls on the master mixer and re-raises music and SFX mute changes as public
 * events. Start subscribes to raid and popup or section events and creates a separate control for
 * the dungeon mixer. That mixer is muted when a popup or section opens and unmuted a frame after
 * one closes, but only if nothing else is still open. Initialize hooks environment changes so the
 * environment's top sound controller always plays the matching ambient sound. As a profile
 * delegate, it saves and loads music and SFX settings, and PostLoadProfile finishes all three
 * controls and sets IsLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour, IProfileDelegate
{
    /// <summary>
    /// Serialized pair in the inspector list; EnvironmentChanged casts Environment to int and
    /// compares it with the current environment index.
    /// </summary>
    [Serializable]
    private class EnvironmentSound
    { 
        public EnvironmentIndex Environment;
        public SFXAudioKey Sound;
    }

    public delegate void MuteDelegate(bool isMuted);
    /// <summary>
    /// Both events start with an empty handler, so the relay methods can call Invoke without a null
    /// check even when nobody has subscribed.
    /// </summary>
    public event Action<bool> OnMusicMuteChanged = (bool a) => { };
    public event Action<bool> OnSFXMuteChanged = (bool a) => { };

    [SerializeField]
    private AudioMixer m_masterMixer;

    [SerializeField]
    private AudioMixer m_dungeonMixer;
    /// <summary>
    /// Kept outside m_volumeControls, so GetChannel never returns it and PostLoadProfile never
    /// touches it. It is only assigned at the end of Start, so the popup handlers depend on Start
    /// having run.
    /// </summary>
    private VolumeControl m_dungeonVolume;

    [SerializeField]
    private List<EnvironmentSound> m_environmentSounds;
    [SerializeField]
    private AudioListener m_audioListener;
    private float m_defaultVolume;

    /// <summary>
    /// Three fixed slots whose meaning the properties below define: 0 is master, 1 is music, 2 is
    /// SFX. GetChannel and PostLoadProfile walk every slot, so Awake must fill all three first.
    /// </summary>
    private VolumeControl[] m_volumeControls = new VolumeControl[3];
    private VolumeControl MasterVolumeControl { get { return m_volumeControls[0]; } set { m_volumeControls[0] = value; } }
    private VolumeControl MusicVolumeControl { get { return m_volumeControls[1]; } set { m_volumeControls[1] = value; } }
    private VolumeControl SFXVolumeControl { get { return m_volumeControls[2]; } set { m_volumeControls[2] = value; } }

    public AudioListener AudioListener { get { return m_audioListener; } }

    private bool m_loaded;
    public bool IsLoaded { get { return m_loaded; } }

    /// <summary>
    /// Sounds count as muted when either the master channel or the SFX channel is muted; MusicMuted
    /// follows the same rule for the music channel.
    /// </summary>
    public bool SoundsMuted { get { return IsMuted() || SFXVolumeControl.GetMute(); } }
    public bool MusicMuted { get { return IsMuted() || MusicVolumeControl.GetMute(); } }

    private void Awake()
    {
        MasterVolumeControl = new VolumeControl(VolumeControl.Channel.Master, m_masterMixer);
        MusicVolumeControl = new VolumeControl(VolumeControl.Channel.Music, m_masterMixer);
        // Only music and SFX mute changes are relayed outward; the master control has no
        // subscription here.
        MusicVolumeControl.OnMuteChanged += MusicMuteChanged;

        SFXVolumeControl = new VolumeControl(VolumeControl.Channel.SFX, m_masterMixer);
        SFXVolumeControl.OnMuteChanged += SFXMuteChanged;
    }

    private void MusicMuteChanged(bool isMuted)
    {
        OnMusicMuteChanged.Invoke(isMuted);
    }

    private void SFXMuteChanged(bool isMuted)
    {
        OnSFXMuteChanged.Invoke(isMuted);
    }

    private void Start()
    {
        ManagerCollection.Get<RaidManager>().OnRaidStarted += OnRaidStarted;

        // Need to manually register all the managers SceneTransitionManager events since we need other things setup first.
        ManagerCollection.Get<SceneTransitionManager>().OnPopupShown += PopupOpened;
        ManagerCollection.Get<SceneTransitionManager>().OnPopupClosed += PopupClosed;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionEntered += PopupOpened;
        ManagerCollection.Get<SceneTransitionManager>().OnSectionExited += PopupClosed;

        m_dungeonVolume = new VolumeControl(VolumeControl.Channel.DungeonMaster, m_dungeonMixer);
    }

    /// <summary>
    /// Entering a section is routed here too, so popups and sections both silence the dungeon
    /// mixer. The popup type is ignored, and repeated opens simply mute again without counting.
    /// </summary>
    public void PopupOpened(PopupType openedPopup)
    {
        m_dungeonVolume.Mute(true);
    }

    public void PopupClosed(PopupType closedPopup)
    {
        // Closing does not unmute right away; the coroutine first checks whether anything else is
        // still open.
        StartCoroutine(WaitOneFrameThenHandlePopupClosed());
    }

    IEnumerator WaitOneFrameThenHandlePopupClosed()
    {
        //We wait a frame because the popup being closed might not yet be removed from the stack
        yield return 0;
        PopupType currentPopupType = ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType;
        // With two stacked popups, closing the top one leaves the other as the current type, so
        // the dungeon stays muted until the last one closes.
        if (currentPopupType == PopupType.None)
        {
            m_dungeonVolume.Mute(false);
        }
    }

    public void OnRaidStarted(Raid raid)
    {
        // Plays with no source, no mixer override and no looping.
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.Raid_Started, null, null, false, false);
    }

    public void Initialize()
    {
        SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += EnvironmentChanged;
        // Called once right after subscribing, so the current environment gets its ambient sound
        // without waiting for a change.
        EnvironmentChanged();

        // Move AudioListener to EnvironmentCamera
        m_audioListener.transform.SetParent(SingletonInstance<Cameras>.Instance.EnvironmentCamera.transform, true);
    }

    private void EnvironmentChanged()
    {
        // Only the first matching entry is used. Stopping everything on the top controller before
        // playing keeps a single ambient sound running. When no entry matches, only an error is
        // logged and whatever was already playing keeps going.
        AudioProducer topSoundController = EnvironmentManager.TopSoundController;
        int currentIndex = EnvironmentManager.CurrentEnvironmentIndex;
        for (int i = 0; i < m_environmentSounds.Count; ++i)
        {
            if ((int)m_environmentSounds[i].Environment == currentIndex)
            {
                topSoundController.StopAllSounds();
                topSoundController.PlaySound(m_environmentSounds[i].Sound);
                return;
            }
        }

        DKCLog.Error("No Environment sound for environment " + currentIndex);
    }

    /// <summary>
    /// Searches only the master, music and SFX controls, so DungeonMaster or any other unmatched
    /// channel returns null.
    /// </summary>
    public VolumeControl GetChannel(VolumeControl.Channel audioChannel)
    {
        for (int i = 0; i < m_volumeControls.Length; ++i)
        {
            if (m_volumeControls[i].VolumeChannel == audioChannel)
            {
                return m_volumeControls[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Muting the master channel makes both SoundsMuted and MusicMuted report true, whatever the
    /// per-channel states are.
    /// </summary>
    public void Mute(bool isMute)
    {
        MasterVolumeControl.Mute(isMute);
    }

    public bool IsMuted()
    {
        return MasterVolumeControl.GetMute();
    }

    #region IProfileDelegate
    public string Id
    {
        get
        {
            // The runtime type name, so a subclass would report its own name instead.
            return this.GetType().Name;
        }
    }

    /// <summary>
    /// Only the SFX and music controls persist through the profile; the master control is neither
    /// saved nor loaded here.
    /// </summary>
    public void SaveProfile()
    {
        SFXVolumeControl.SaveProfile();
        MusicVolumeControl.SaveProfile();
    }

    public void LoadProfile()
    {
        SFXVolumeControl.LoadProfile();
        MusicVolumeControl.LoadProfile();
    }

    /// <summary>
    /// Runs PostLoadProfile on all three controls, master included, and only then reports IsLoaded
    /// as true.
    /// </summary>
    public void PostLoadProfile()
    {
        for (int i = 0; i < m_volumeControls.Length; ++i)
        {
            m_volumeControls[i].PostLoadProfile();
        }

        m_loaded = true;
    }
    #endregion IProfileDelegate
}
