using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The debug menu (PopupType.Debug): its pages are the debug screens, one shown at a time. It is opened on its own
/// path, beside the popup stack, so it closes through SceneTransitionManager.CloseDebugMenu.
/// </summary>
public class DebugMenuPopup : Popup
{
	[SerializeField] private List<DebugMenuTab> m_tabs = new List<DebugMenuTab>();

	public void ShowTab(int index)
	{
		for (int i = 0; i < m_tabs.Count; i++)
		{
			m_tabs[i].gameObject.SetActive(i == index);
		}
	}

	public override void Close()
	{
		ManagerCollection.Get<SceneTransitionManager>().CloseDebugMenu();
	}
}
