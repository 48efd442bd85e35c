/*
 * Runs auto-tap for a non-PvP raid by driving eight AutoTapCasters, one for each room index 0 to 7
 * of the raid's environment, along with a looping poison-rain sound. Activate builds the casters
 * the first time and reuses them afterwards. UpdateTime advances every caster unless RaidManager
 * reports that the raid should pause. Update mutes the sound while the current environment differs
 * from the casters' environment. Deactivate stops the casters and the sound but keeps the caster
 * instances.
 */
using UnityEngine;
using Clicker.Core;
using MelriLor.Core;

public class AutoTapManager : MonoBehaviour, IUpdatable
{
    /// <summary>
    /// Null until the first Activate, and reused by every later activation.
    /// </summary>
    private AutoTapCaster[] m_casters;
    private bool m_active;

    public AudioSource m_audioSource;

    public bool IsActive
    {
        get { return m_active; }
    }

    public void Activate(Raid raid)
    {
        // PvP raids get no funnel event, no casters and no sound.
        if (raid.IsPvP())
        {
            return;
        }

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.AutoTap);

        if (m_casters == null)
        {
            m_casters = new AutoTapCaster[8];
            for (int i = 0; i < m_casters.Length; ++i)
            {
                m_casters[i] = new AutoTapCaster();
            }
        }

        //initialize each caster
        for (int i = 0; i < m_casters.Length; ++i)
        {
            // Locations are reassigned on every activation, so reused casters follow the new
            // raid's environment; each caster's slot index doubles as its room index.
            m_casters[i].SetLocation(raid.Environment.Index, i);
            m_casters[i].Activate();
        }

        m_active = true;
        raid.UsedAutoTap = true;

        SoundManager soundManager = ManagerCollection.Get<SoundManager>();

        //play the poison rain sound
        m_audioSource = soundManager.PlaySoundType(SFXAudioKey.Spell_PoisonRain, null, null, false, true);
        if (m_audioSource == null)
        {
            DKCLog.Error("Failed to play poison sfx");
        }

    }

    public void Deactivate()
    {
        if (m_casters != null)
        {
	        for (int i = 0; i < m_casters.Length; ++i)
	        {
	            m_casters[i].Deactivate();
	        }
        }

        //dont destroy the caster instance as there is no need to garbage collect the data list

        m_active = false;
        
        SoundManager soundManager = ManagerCollection.Get<SoundManager>();
        // Stopping by key stops every pooled 2D source that is playing any clip of the poison-rain
        // group.
        soundManager.StopSound(SFXAudioKey.Spell_PoisonRain);
        m_audioSource = null;
    }

    public void UpdateTime(double deltaTime)
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        // While paused, casters are not advanced, so their spell timers stand still.
        if (raidManager.RaidShouldPause())
        {
            return;
        }

        if (m_casters != null)
        {
            for (int i = 0; i < m_casters.Length; i++)
            {
                m_casters[i].UpdateTime(deltaTime);
            }
        }
    }

    public void AddTime(double deltaTime)
    {
        //not used
    }

    private void Update()
    {
        if (!m_active)
        {
            return;
        }

        if( m_audioSource != null )
        {
            m_audioSource.mute = false;
            // Caster 0 stands for all of them because every caster shares the same environment;
            // m_active being true means the array exists. Mute is cleared first, so it is
            // recomputed every frame.
            if( EnvironmentManager.CurrentEnvironmentIndex != m_casters[0].EnvironmentIndex )
            {
                m_audioSource.mute = true;
            }
        }
    }
}
