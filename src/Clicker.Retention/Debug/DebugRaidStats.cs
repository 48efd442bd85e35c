/*
 * Debug readout, refreshed on Awake and every frame, showing the attack and defense power of the
 * own audit defense setup, the raid level offset, and the raid ID and chest ID of the raid in the
 * current environment.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugRaidStats : MonoBehaviour
{
	[SerializeField]
	private Text m_text;

	private string m_currentRaidID;
	private string m_chestID;
	private Audit m_audit;

	private void Awake()
	{
		Refresh();
	}

	private void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		float power = PowerLevel.CalculateForSetup(DefenseSetupType.OwnAuditDefense, Character.Side.Attack);//Attack
		float dpower = PowerLevel.CalculateForSetup(DefenseSetupType.OwnAuditDefense, Character.Side.Defense);//Defens
		int lvlOffset = ManagerCollection.Get<AuditManager>().GetRaidLeveloffset();

		Audit audit = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(EnvironmentManager.CurrentEnvironmentIndex) as Audit;

		// Raid and chest IDs update only when the audit object changes and its definition ID
		// differs; if the new chest is null, the previous chest ID stays shown.
		if( audit != m_audit)
		{
			m_audit = audit;
			if( audit != null && audit.Definition != null )
			{
				if( string.IsNullOrEmpty(m_currentRaidID) || m_currentRaidID != audit.Definition.ID )
				{
					m_currentRaidID = audit.Definition.ID;
					Chest chest = audit.GetCurrentChest();
					if (chest != null)
					{
						m_chestID = chest.Definition.ID;
					}
				}
			}
		}
		m_text.SetText("Power: {0}\nDPower: {1}\nLvlOffset: {2}\nRaidID: {3}\nChestID: {4}", power, dpower, lvlOffset, m_currentRaidID, m_chestID);
	}
}
