/// <summary>
/// Reads its game data (databases) through the loader the DataManager hands it.
/// </summary>
public interface IDataLoadable
{
    void LoadData(IDataLoader loader);
}
