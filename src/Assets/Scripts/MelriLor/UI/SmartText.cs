using UnityEngine.UI;

namespace MelriLor.UI
{
    /// <summary>
    /// The maker's text component: a Text whose string may hold inline tags such as &lt;img=soft/&gt; and &lt;size=9&gt;, kept as written.
    /// </summary>
    public class SmartText : Text
    {
    }
}
