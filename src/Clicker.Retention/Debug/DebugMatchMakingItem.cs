using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the debug raiding page's match-making report (a leaderboard entry that was considered or pruned).
/// </summary>
public class DebugMatchMakingItem : MonoBehaviour
{
    [SerializeField]
    private Text m_titleText = null;

    [SerializeField]
    private Text m_detailsText = null;
}
