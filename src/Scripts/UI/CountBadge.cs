using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge that displays a count
/// </summary>
public class CountBadge : Badge
{
    /// <summary>
    /// The text
    /// </summary>
    [SerializeField]
	private Text m_text;

    /// <summary>
    /// Sets the text to display the count up to 9 (after which it says 9+) in a string format
    /// </summary>
    /// <param name="count"></param>
    public void SetCount(int count)
    {
        // Counts above 9 show as "9+". Anything else prints as it is, for example 12 gives "9+"
        // and -1 gives "-1".
        var text = count > 9 ? "9+" : count.ToString();
        m_text.text = text;
    }
}
