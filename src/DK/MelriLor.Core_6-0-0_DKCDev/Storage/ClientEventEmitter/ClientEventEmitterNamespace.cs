namespace MelriLor.Core.Storage.ClientEventEmitter
{
    /// <summary>
    /// Game files import this namespace but use none of its types; this keeps the import valid.
    /// </summary>
    internal static class ClientEventEmitterNamespace
    {
    }
}
