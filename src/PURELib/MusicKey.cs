/// <summary>
/// The music tracks the MusicManager plays; NotPlaying is silence.
/// </summary>
public enum MusicKey
{
    NotPlaying = 0,
    Dungeon = 1,
    PVPPopup = 2,
    PrestigeEndSong = 3,
    IVIWheelX4Song = 4
}
