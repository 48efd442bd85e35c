using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music: one track at a time, each by its MusicPlayer (the children of this object, or made
/// when first needed). When a track ends the manager goes on to the track given to follow it: by default the one
/// it replaced (or the last one stopped), else the track itself again. Pausing mutes the music until every pause ends.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public enum PauseType
    {
        Prestige
    }

    private readonly Dictionary<MusicKey, MusicPlayer> m_players = new Dictionary<MusicKey, MusicPlayer>();
    private readonly HashSet<PauseType> m_pauses = new HashSet<PauseType>();

    private MusicKey m_currentTrack = MusicKey.NotPlaying;
    private MusicKey m_followingTrack = MusicKey.NotPlaying;
    private MusicKey m_lastStoppedTrack = MusicKey.NotPlaying;

    public MusicKey CurrentTrackType
    {
        get { return m_currentTrack; }
    }

    private void Awake()
    {
        MusicPlayer[] players = GetComponentsInChildren<MusicPlayer>(true);
        for (int i = 0; i < players.Length; i++)
        {
            players[i].Initialise(this);
            m_players[players[i].Data.Key] = players[i];
        }
    }

    /// <summary>Plays the track (fading in over fadeTime); followedBy is the track to go on to when it ends.</summary>
    public void PlayMusic(MusicKey key, float fadeTime = 0f, MusicKey? followedBy = null)
    {
        if (key == MusicKey.NotPlaying)
        {
            StopCurrentSong();
            return;
        }

        MusicKey following = followedBy ?? (key == m_currentTrack ? m_followingTrack : DefaultFollowingTrack(key));

        MusicPlayer current = GetPlayer(m_currentTrack);
        if (current != null)
        {
            current.Stop();
        }

        MusicPlayer player = GetOrCreatePlayer(key);
        player.Play(fadeTime);
        if (m_pauses.Count > 0)
        {
            player.Mute();
        }

        m_currentTrack = key;
        m_followingTrack = following;
        DKCLog.Debug("MusicManager | Playing {0}, then {1}", key, following);
    }

    public void StopCurrentSong()
    {
        MusicPlayer current = GetPlayer(m_currentTrack);
        if (current != null)
        {
            current.Stop();
        }

        if (m_currentTrack != MusicKey.NotPlaying)
        {
            m_lastStoppedTrack = m_currentTrack;
        }
        m_currentTrack = MusicKey.NotPlaying;
    }

    public void Pause(PauseType type)
    {
        if (m_pauses.Add(type))
        {
            MusicPlayer current = GetPlayer(m_currentTrack);
            if (current != null)
            {
                current.Mute();
            }
        }
    }

    public void UnPause(PauseType type)
    {
        if (m_pauses.Remove(type) && m_pauses.Count == 0)
        {
            MusicPlayer current = GetPlayer(m_currentTrack);
            if (current != null)
            {
                current.UnMute();
            }
        }
    }

    /// <summary>Called by a player whose clip has ended.</summary>
    public void OnSongFinished(MusicPlayer player)
    {
        MusicKey key = player.Data.Key;
        if (key != m_currentTrack)
        {
            player.Stop();
            return;
        }

        if (m_followingTrack == key)
        {
            player.Play(0f);
            if (m_pauses.Count > 0)
            {
                player.Mute();
            }
        }
        else if (m_followingTrack == MusicKey.NotPlaying)
        {
            StopCurrentSong();
            m_lastStoppedTrack = MusicKey.NotPlaying;
        }
        else
        {
            MusicKey next = m_followingTrack;
            PlayMusic(next, 0f, next);
        }
    }

    private MusicKey DefaultFollowingTrack(MusicKey key)
    {
        MusicKey previous = m_currentTrack != MusicKey.NotPlaying ? m_currentTrack : m_lastStoppedTrack;
        return previous != MusicKey.NotPlaying && previous != key ? previous : key;
    }

    private MusicPlayer GetPlayer(MusicKey key)
    {
        MusicPlayer player;
        return key != MusicKey.NotPlaying && m_players.TryGetValue(key, out player) && player != null ? player : null;
    }

    private MusicPlayer GetOrCreatePlayer(MusicKey key)
    {
        MusicPlayer player = GetPlayer(key);
        if (player == null)
        {
            GameObject playerObject = new GameObject("MusicPlayer_" + key);
            playerObject.transform.SetParent(transform);
            player = playerObject.AddComponent<MusicPlayer>();
            player.Data.Key = key;
            player.Initialise(this);
            m_players[key] = player;
        }
        return player;
    }
}
