using System;

/// <summary>
/// One room slot of a defense setup: the ID of the defender or trap assigned to it, empty when free.
/// </summary>
[Serializable]
public class Assignment
{
    public string ID = string.Empty;
}
