/// <summary>
/// A part of the player's profile: saved and loaded by the Profile under the storage context named by Id.
/// </summary>
public interface IProfileDelegate
{
    string Id { get; }

    void SaveProfile();

    void LoadProfile();

    void PostLoadProfile();
}
