/*
 * Extends MusicPlayer so that when the song for this player's own key finishes, it plays a chime
 * and then an announcement before the normal finish logic. IsPlaying stays true throughout. Songs
 * for other track types finish normally.
 */
using System.Collections;
using UnityEngine;

public class DungeonMusicPlayer : MusicPlayer 
{
    private SoundManager m_soundManager;
    private bool m_playingPSA;

    public override bool IsPlaying => base.IsPlaying || m_playingPSA;

    protected override void SongFinished()
    {
        if (m_controller.CurrentTrackType == Data.Key)
        {
            // Set before the coroutine starts, so IsPlaying reports true with no gap.
            m_playingPSA = true;
            StartCoroutine(ProcessPSA());
        }
        else
        {
            base.SongFinished();
        }
    }

    private IEnumerator ProcessPSA()
    {
        if (m_soundManager == null)
        {
            m_soundManager = ManagerCollection.Get<SoundManager>();
        }

        var chimeSource = m_soundManager.PlaySoundType(SFXAudioKey.PSA_Chime);
        if (chimeSource != null)
        {
            // A null source skips the wait, so a missing chime moves straight on to the
            // announcement.
            yield return new WaitWhile(() => chimeSource.isPlaying);
        }

        var announcementSource = m_soundManager.PlaySoundType(SFXAudioKey.PSA_Announcement);
        if (announcementSource != null)
        {
            yield return new WaitWhile(() => announcementSource.isPlaying);
        }

        m_playingPSA = false;
        base.SongFinished();
        // After the base finish, unmute only if this player's track is still current and it was
        // left muted.
        if (m_controller.CurrentTrackType == Data.Key && m_currentState == PlayerState.Muted)
        {
            UnMute();
        }
    }
}
