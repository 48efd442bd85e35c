using System;

/// <summary>
/// Tags on an offer's visual definition (edited as flags with [EnumFlags]).
/// </summary>
[Flags]
public enum OfferVisualTag
{
    None = 0
}
