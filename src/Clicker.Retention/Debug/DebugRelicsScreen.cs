/*
 * Debug menu tab that inspects and edits relics, which the code models as artifacts from the
 * ArtifactManager. Awake fills the dropdown with translated artifact names in the manager's list
 * order, so a dropdown index is also an index into Artifacts. Populate then shows the selected
 * artifact's unlock state, spell, weight, level and cost. Buttons reset, unlock or level one
 * artifact or all of them, and toggle the always-allow-prestige debug flag; every change ends with
 * Populate. The selected index is saved under DebugRelics.SelectedRelic.
 */
using MelriLor.Localisation;
using Clicker.Utility;
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugRelicsScreen : DebugMenuTab
{
	[SerializeField] private Dropdown m_changeRelicDropdown;

	[SerializeField] private Text m_isUnlockedText;
	[SerializeField] private Text m_spellIDText;
	[SerializeField] private SmartText m_spellDescText;

	[SerializeField] private Text m_unlockWeightText;
	[SerializeField] private Text m_levelText;
	[SerializeField] private Text m_baseUpgradeCostText;
	[SerializeField] private Text m_upgradeCostMultiplierText;

	[SerializeField] private UberButton m_prestigeToggleButton;

	ArtifactManager m_manager;

	public override void Awake()
	{
		base.Awake();
		m_manager = ManagerCollection.Get<ArtifactManager>();
		List<string> options = new List<string>();
		for (int i = 0; i < m_manager.Artifacts.Count; i++)
		{
			options.Add(Localisation.Instance.Translate(LocalisationStrings.GetArtifactName(m_manager.Artifacts[i].Definition.ID)));
		}
		m_changeRelicDropdown.AddOptions(options);

		Populate();
	}

	public void Populate()
	{
		Artifact a = CurrentArtifact();
		// Returns early on a null artifact, leaving the previous values shown.
		if (a == null)
		{
			return;
		}
		m_isUnlockedText.text = a.IsUnlocked ? "Yes" : "No";
		m_spellIDText.text = a.Definition.SpellID.ToString();

		SpellDefinition sd = App.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(a.Definition.SpellID);
		m_spellDescText.text = LocalisationStrings.GetFullSpellDescription(a, sd, -1);

		m_unlockWeightText.text = a.Definition.UnlockWeight.ToString();
		m_levelText.text = string.Format("{0} / {1}", a.Level, a.Definition.MaxLevel);

		m_baseUpgradeCostText.text = a.NextUpgradeCost.ToString();
		m_upgradeCostMultiplierText.text = a.NextUpgradeCost.ToString();

        // The button's call-to-action state mirrors the prestige manager's debug flag.
        m_prestigeToggleButton.IsCTA = ManagerCollection.Get<PrestigeManager>().DEBUG_AlwaysAllowPrestige;
	}

	public void PrestigeToggle()
	{
		// The button state is flipped first and then copied to the flag, which keeps the two
		// equal.
		m_prestigeToggleButton.IsCTA = !m_prestigeToggleButton.IsCTA;
		ManagerCollection.Get<PrestigeManager>().DEBUG_AlwaysAllowPrestige = m_prestigeToggleButton.IsCTA;
	}

	public void ChangeRelic(bool increment)
	{
		// Same wrap-around stepping as the other tabs: with 5 relics, decrementing from index 0
		// selects index 4.
		int oldValue = m_changeRelicDropdown.value;
		int optionsCount = m_changeRelicDropdown.options.Count;
		if (increment)
			m_changeRelicDropdown.value = (oldValue + 1 + optionsCount) % optionsCount;
		else
			m_changeRelicDropdown.value = (oldValue - 1 + optionsCount) % optionsCount;

		Populate();
	}

	public void ResetPressed()
	{
		m_manager.ResetArtifact(CurrentArtifact());
		Populate();
	}

	public void UnlockPressed()
	{
		Artifact a = CurrentArtifact();
        // The wallet is credited exactly the next artifact cost, in the Debug economy context,
        // before the purchase is made.
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Add(ManagerCollection.Get<ArtifactManager>().NextArtifactCost, EconomyTracking.Context.Debug, null);
		ManagerCollection.Get<ArtifactManager>().PurchaseArtifact(a);
		Populate();
	}

	public void LevelPressed()
	{
		Artifact a = CurrentArtifact();
        // Credits the next upgrade cost, read before the upgrade happens.
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Add(a.NextUpgradeCost, EconomyTracking.Context.Debug, null);
        ManagerCollection.Get<ArtifactManager>().UpgradeArtifact(CurrentArtifact());
		Populate();
	}

	public void UnlockAllButton()
	{
		m_manager.DEBUG_UnlockAll();
		Populate();
	}

	public void LevelAllButton()
	{
		// Calls LevelUp directly on each artifact, with no currency credited.
		for (int i = 0; i < m_manager.Artifacts.Count; i++)
		{
			Artifact a = m_manager.Artifacts[i];
			a.LevelUp();
		}
		Populate();
	}

	public void ResetAllButton()
	{
		m_manager.DEBUG_ResetAll();
		Populate();
	}

	public void SetRelic(int index)
	{
		Populate();
	}

	public override void SaveProfile()
	{
		KeyValueStorage.SetValue("DebugRelics.SelectedRelic", m_changeRelicDropdown.value);
	}

	public override void LoadProfile()
	{
		// The stored value is cast to int, and defaults to index 0.
		m_changeRelicDropdown.value = (int)KeyValueStorage.GetValue("DebugRelics.SelectedRelic", 0);
	}

	Artifact CurrentArtifact()
	{
		return m_manager.Artifacts[m_changeRelicDropdown.value];
	}

}
