/*
 * A popup that shows and charges the premium cost of reviving a list of characters, each treated
 * as a Defender. Update sums the cost every frame and rewrites the text only when the rounded
 * total changes; ReviveClicked sums it again, spends it and revives everyone, or opens the
 * not-enough-gems popup.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor;
using MelriLor.UI;

public class RevivePartyPopup : Popup {

	[SerializeField] private SmartText m_reviveCostText = null;

	List<Character> m_pickedCharacters = null;
	/// <summary>
	/// Starts at -1 so the first Update always writes the text.
	/// </summary>
	int m_displayedCost = -1;

	public void Update()
	{
		if(m_pickedCharacters != null)
		{
			double cost = 0;
			for (int i = 0; i < m_pickedCharacters.Count; ++i)
			{
				Defender defender = m_pickedCharacters[i] as Defender;
				double thisCost = defender.DetermineCostToReviveNow();
				cost += thisCost;
			}

			// The rounded total is only for display; the spend uses the unrounded sum, so 11.6
			// shows as 12 but spends 11.6.
			int currentCost = Mathf.RoundToInt((float)cost);
			if (currentCost != m_displayedCost)
			{
				m_displayedCost = currentCost;				
				string costString = string.Format("<img=premium/> {0}", currentCost);
				m_reviveCostText.SetText(costString);
			}
		}
	}

	public void Populate(List<Character> selected)
	{
		// Stores the caller's list itself, so later changes to it alter both the shown and the
		// charged cost.
		m_pickedCharacters = selected;
	}

	public void BackClicked()
	{
		Close();
	}

	public void ReviveClicked()
	{
		double finalCost = 0;
		for (int i = 0; i < m_pickedCharacters.Count; ++i)
		{
			Defender defender = m_pickedCharacters[i] as Defender;
			double thisCost = defender.DetermineCostToReviveNow();
			finalCost += thisCost;
		}
		// Clamps a negative total to zero before spending.
		finalCost = System.Math.Max(0, finalCost);

		Wallet premiumWallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
		if (premiumWallet.Spend(finalCost, EconomyTracking.Context.Quick_Revive))
		{
			for (int i = 0; i < m_pickedCharacters.Count; ++i)
			{
				m_pickedCharacters[i].Revive();
			}

			Close();
		}
		else
		{
			CloseNow();
			//postpone not enough gems popup a frame due to buy crystals close logic that clears popup queue
			//buy crystals might be opened in not enough gems popup
			StartCoroutine(NotEnoughGemsPopup.ShowCoroutine(this, null, CTAAnalyticGenerator.CTACategory.IAP));
		}
	}
}
