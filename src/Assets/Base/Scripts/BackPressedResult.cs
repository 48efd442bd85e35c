/// <summary>
/// What SceneTransitionManager.BackPressed did with a press of the back button.
/// </summary>
public enum BackPressedResult
{
    NotHandled,
    ConsumedByCustomHandler,
    PopupPopped,
    SectionExited
}
