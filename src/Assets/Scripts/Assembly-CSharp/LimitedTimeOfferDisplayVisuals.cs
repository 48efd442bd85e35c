/*
 * Holds an offer icon's timer text, timer parent, icon image and clickable, which
 * LimitedTimeOfferDisplay copies when its Visuals is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedTimeOfferDisplayVisuals : MonoBehaviour
{
    [SerializeField]
    public Text m_timerText;
    [SerializeField]
    public GameObject m_timerParent;
    [SerializeField]
    public Image m_icon;
    [SerializeField]
    public Clickable m_button;
}
