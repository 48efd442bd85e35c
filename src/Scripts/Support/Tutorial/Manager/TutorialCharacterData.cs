using System;

/// <summary>
/// A character who speaks in the tutorial: which speech bubble it uses and the sound played when it first speaks.
/// </summary>
[Serializable]
public class TutorialCharacterData
{
    public enum SpeechBubbleType
    {
        WithCharacter,
        NoCharacter,
        Boss
    }

    public string CharacterIdentifier = string.Empty;

    public SpeechBubbleType BubbleType = SpeechBubbleType.WithCharacter;

    public SFXAudioKey AudioKey;
}
