/// <summary>
/// Loads a data asset (a database) by its Resources path, e.g. "Data/PlayerLevelDatabase".
/// </summary>
public interface IDataLoader
{
    T Load<T>(string path) where T : UnityEngine.Object;

    /// <summary>Sets data to the loaded asset; leaves it as it is when there is none.</summary>
    void Load<T>(string path, ref T data) where T : UnityEngine.Object;
}
