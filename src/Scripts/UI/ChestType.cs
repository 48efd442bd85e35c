/// <summary>
/// The look of a chest (ChestDefinition.Type); picks its image, colour and name.
/// </summary>
public enum ChestType
{
    None = 0,
    GiftBox = 1
}
