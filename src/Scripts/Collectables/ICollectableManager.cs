/// <summary>
/// A manager of one kind of collectable (defenders, traps, spell cards), looking them up by ID.
/// </summary>
public interface ICollectableManager
{
    ICollectable GetCollectableById(string id);
}
