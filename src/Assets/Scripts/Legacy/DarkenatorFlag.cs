/// <summary>
/// Who asked the FullScreenDarkenator to show: it stays up while any of them still wants it.
/// </summary>
public enum DarkenatorFlag
{
    PurchaseManager,
    GenericServerRequest
}
