using System;
using UnityEngine;

/// <summary>
/// A line of the credits: a section title, a name, or the copyright notice.
/// </summary>
[Serializable]
public class CreditsDefinition : DatabaseDefinition
{
    public enum Type
    {
        Title,
        Name,
        Copyright
    }

    [SerializeField]
    private string m_id;

    [SerializeField]
    private Type m_type;

    [SerializeField]
    private string m_name;

    public override string ID
    {
        get { return m_id; }
    }

    public Type CreditsType
    {
        get { return m_type; }
    }

    public string CreditsName
    {
        get { return m_name; }
    }
}
