/*
 * Splits the PvP defense result into local and remote player results. It picks a description text
 * and colour from the local score, then gives each player view its own result plus the opponent's
 * score.
 */
using MelriLor;
using UnityEngine;
using UnityEngine.UI;

public class PVPResultPopulator : MonoBehaviour
{
	[SerializeField] private PVPResultPlayerPopulator	m_localPlayer				= null;
	[SerializeField] private PVPResultPlayerPopulator	m_remotePlayer				= null;
	[SerializeField] private Text						m_locationText				= null;

	[SerializeField]
	private Text m_descriptionText;

	[SerializeField]
	private ResultDescriptionDefinition[] m_descriptions;

	[System.Serializable]
	private struct ResultDescriptionDefinition
	{
		public int MinKeys;
		public int MaxKeys;
		public string LocKey;
		public Color TextColor;
	}

	public void			Populate(PvPDefenseResult result)
	{
		PVPResultPlayerPopulator.Result localResult, remoteResult;
		result.GetPlayerResults(out localResult, out remoteResult);

		m_locationText.SetLocalisedText("PVP_DEFENSE_RESULTS_YOU");

		// Ranges are inclusive and the first matching entry wins. For example, with entries 0–2
		// and 2–5, a score of 2 picks the first. If none matches, the description keeps its
		// previous text and colour.
		for (int i = 0; i < m_descriptions.Length; i ++)
		{
			var resultDescription = m_descriptions[i];

			bool useThisText = resultDescription.MinKeys <= localResult.Score
				&& resultDescription.MaxKeys >= localResult.Score;

			if (useThisText)
			{
				m_descriptionText.color = resultDescription.TextColor;
				m_descriptionText.SetLocalisedText(resultDescription.LocKey);
				break;
			}
		}

		m_localPlayer.Populate              	(localResult, remoteResult.Score);
		m_remotePlayer.Populate              	(remoteResult, localResult.Score  );
	}
}
