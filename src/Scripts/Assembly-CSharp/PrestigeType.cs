/// <summary>
/// Which prestige animation sequence a PrestigeVisualDefinition is; Unknown lets the loader pick one.
/// </summary>
public enum PrestigeType
{
    Unknown = 0,
    Fire_1 = 1
}
