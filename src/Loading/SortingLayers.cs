/// <summary>
/// The names of the sorting layers renderers and canvases draw in.
/// </summary>
public static class SortingLayers
{
    public const string UI = "UI";
}
