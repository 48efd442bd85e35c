/*
 * A popup that activates its leaderboard list on Start, whose OnEnable then fills the list.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;

public class TopEmployeePopupManager : Popup
{
    [SerializeField]
    private TopEmployeeListPopulator m_topEmployeeListPopulator = null;
    void Start()
    {
        m_topEmployeeListPopulator.gameObject.SetActive(true);
    }
}
