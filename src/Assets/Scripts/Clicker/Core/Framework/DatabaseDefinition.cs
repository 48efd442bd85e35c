using System;

/// <summary>
/// One row of a Database, identified by its ID.
/// </summary>
[Serializable]
public abstract class DatabaseDefinition
{
    public abstract string ID { get; }
}
