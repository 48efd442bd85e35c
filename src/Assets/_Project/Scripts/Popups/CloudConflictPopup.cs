/*
 * Lets the player choose between the local and server profiles of the current cloud save conflict.
 * Awake reads the conflict from DKCCloudSaveHelper and fills both profile panels. Choosing one
 * stores it and opens a confirmation panel showing that profile, and confirming passes the stored
 * profile to the conflict's callback before closing the popup.
 */
using MelriLor.CloudSave;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class CloudConflictPopup : Popup
{
	[SerializeField] private CloudProfileUI m_localUI;
	[SerializeField] private CloudProfileUI m_serverUI;

	[SerializeField] private CloudProfileUI m_confirmUI;
	[SerializeField] private GameObject m_confirmationPop;

	[SerializeField] private Text m_confirmTitle;

	private DKCCloudSaveHelper.CloudConflict m_conflict;
	private CloudProfile m_selectedProfile;

	protected override void Awake()
	{
		base.Awake();
		m_conflict = SingletonInstance<DKCCloudSaveHelper>.Instance.CurrentConflict;
		// Without a conflict the popup closes at once; the other handlers assume m_conflict is
		// set.
		if (m_conflict == null)
		{
			Debug.LogError("CloudConflictPopup opened with no active conflict!");
			Close();
			return;
		}
		m_localUI.SetProfile(m_conflict.LocalProfile);
		m_serverUI.SetProfile(m_conflict.ServerProfile);
	}

	public void SelectLocalSave()
	{
		DKCLog.Log("Selected local save");
		m_confirmTitle.SetLocalisedTextParams(Localisation.Instance.Translate("CLOUD_PROFILE_CONFLICT_DEVICE"));
		OpenConfirm(m_conflict.LocalProfile);
	}

	public void SelectCloudSave()
	{
		DKCLog.Log("Selected cloud save");
		m_confirmTitle.SetLocalisedTextParams(Localisation.Instance.Translate("CLOUD_PROFILE_CONFLICT_CLOUD"));
		OpenConfirm(m_conflict.ServerProfile);
	}

	private void OpenConfirm(CloudProfile profile)
	{
		m_selectedProfile = profile;
		m_confirmUI.SetProfile(profile);
		m_confirmationPop.Show();
	}

	public void CloseConfirm()
	{
		m_selectedProfile = null;
		m_confirmationPop.Hide();
	}

	public void ConfirmSelection()
	{
		m_conflict.OnSelectedCallback.Invoke(m_selectedProfile);
		Close();
	}

	public override bool BackPressed()
	{
		if (m_confirmationPop.activeSelf)
		{
			CloseConfirm();
		}
		// Back only hides the confirmation panel when it is open; this method itself never closes
		// the popup.
		return true;
	}
}
