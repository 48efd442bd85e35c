/*
 * Shows a cloud profile's play time, premium currency and soft currency, or "--" in each field
 * when the profile is null.
 */
using MelriLor.CloudSave;
using UnityEngine;
using UnityEngine.UI;

public class CloudProfileUI : MonoBehaviour
{
	[SerializeField] private Text m_timeText;
	[SerializeField] private Text m_premiumCurrencyText;
	[SerializeField] private Text m_cashText;

	public void SetProfile (CloudProfile profile)
	{
		if (profile == null)
		{
			m_timeText.text = "--";
			m_premiumCurrencyText.text = "--";
			m_cashText.text = "--";
		}
		else
		{
			// The identifier is cast with as, so it must be a DKCCloudSaveIdentifier; the soft
			// currency call passes an extra 2 to the formatter.
			DKCCloudSaveIdentifier identifier = profile.CloudIdentifier as DKCCloudSaveIdentifier;

			m_timeText.text = TimeFormatterExtensions.TimeToString(identifier.TotalSeconds, 0);
			m_premiumCurrencyText.text = NumberFormatter.NumberToString(identifier.CurrentPremiumCurrency);
			m_cashText.text = NumberFormatter.NumberToString(identifier.CurrentSoftCurrency, 2);
		}
	}
}
