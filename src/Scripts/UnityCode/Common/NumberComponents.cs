/*
 * Holds a formatted number and an optional suffix. The combined text is built once in the
 * constructor.
 */
using MelriLor.Localisation;
using UnityEngine;

public class NumberComponents
{
    private string m_number;
    private string m_suffix;
    private string m_full;

    public NumberComponents(string number, string suffix)
    {
        m_number = number;
        m_suffix = suffix;

        // With no suffix, Full is the number alone; otherwise the two are joined by a space, e.g.
        // "1.5" and "M" give "1.5 M".
        if (string.IsNullOrEmpty(m_suffix))
        {
            m_full = m_number;
        }
        else
        {
            // The shared static builder is cleared before use so earlier contents never appear in
            // the result.
            NumberFormatter.s_stringBuilder.Length = 0;
            NumberFormatter.s_stringBuilder.AppendFormat("{0} {1}", m_number, m_suffix);
            m_full = NumberFormatter.s_stringBuilder.ToString();
        }
    }

    public string Number
    {
        get { return m_number; }
    }

    public string Suffix
    {
        get { return m_suffix; }
    }

    public string Full
    {
        get { return m_full; }
    }
}
