namespace MelriLor.Core.Storage.GameData.Cloud
{
    /// <summary>
    /// Game files import this namespace but use none of its types; this keeps the import valid.
    /// </summary>
    internal static class CloudGameDataNamespace
    {
    }
}
