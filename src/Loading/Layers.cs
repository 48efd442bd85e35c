/// <summary>
/// The physics/render layers the game puts objects on (as set up in the project's tags and layers).
/// </summary>
public static class Layers
{
    public const int UI = 5;
}
