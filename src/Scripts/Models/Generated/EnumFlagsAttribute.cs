using UnityEngine;

/// <summary>
/// Marks an enum field to be edited as a set of flags in the inspector; it changes nothing at run time.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
