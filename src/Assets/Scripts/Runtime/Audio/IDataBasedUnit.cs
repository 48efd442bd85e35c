/// <summary>
/// A unit made from a data definition, known by its definition's ID (for its sounds and visuals).
/// </summary>
public interface IDataBasedUnit
{
    string Id { get; }
}
