using System;

/// <summary>
/// A character's visual assets: its prefab and portraits, by character ID.
/// </summary>
[Serializable]
public class CharacterVisualDefinition : ACollectableVisualDefinition
{
}
