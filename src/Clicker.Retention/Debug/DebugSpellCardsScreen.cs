/*
 * Debug menu tab for inspecting and changing spell cards. Awake copies the manager's card list and
 * sorts the copy with owned cards first and then by definition ID. The dropdown indexes this
 * sorted copy, while the bulk buttons walk the manager's own list. Populate rebuilds every
 * dropdown label with an ownership marker, then shows the selected card's ID, ownership, unlock
 * state, level, duplicates and spell description. Actions level, add duplicates to, unlock or
 * adopt cards and finish with Populate. The selected index persists under
 * DebugSpellCards.SelectedSpellCard.
 */
using MelriLor.Core.Storage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;
using MelriLor.Core;
using MelriLor.UI;

public class DebugSpellCardsScreen : DebugMenuTab
{
	[SerializeField] private Dropdown m_spellCardNameDropdown;

	[SerializeField] private Text m_idText;
	[SerializeField] private Text m_spellIDText;
	[SerializeField] private SmartText m_spellDescText;

	[SerializeField] private Text m_ownedText;
	[SerializeField] private Text m_unlockedText;
	[SerializeField] private Text m_levelText;

	[SerializeField] private InputField m_duplicatesInput;
	[SerializeField] private Text m_duplicatesText;

	[SerializeField] private InputField m_levelsInput;

	private List<SpellCard> m_spellCards;
	SpellCardManager m_manager;

	public override void Awake()
	{
		base.Awake();
		m_manager = ManagerCollection.Get<SpellCardManager>();
		// Sorting happens only here, so a card bought later keeps its position and dropdown index,
		// and only its label marker changes. E.g. owned A, unowned B and owned C sort as A, C, B.
		m_spellCards = new List<SpellCard>(m_manager.SpellCards);

		m_spellCards.Sort(SortDropDown);
		Populate();
	}

	private void Update()
	{
		SpellCard spellCard = CurrentSpellCard();
		if (spellCard == null)
		{
			return;
		}
	}

	public void Populate()
	{
		List<string> options = new List<string>();
		for (int i = 0; i < m_spellCards.Count; i++)
		{
			SpellCard sc = m_spellCards[i];
			string Owned = sc.IsOwned ? "[X]" : "[]";
			string option = $"{Owned}{Localisation.Instance.Translate(LocalisationStrings.GetSpellCardName(sc.Definition.ID))}";
			options.Add(option);
		}
		// The list keeps its count and order between rebuilds, so the current value still selects
		// the same card.
		m_spellCardNameDropdown.options = options.ConvertAll(option => new Dropdown.OptionData(option));

		SpellCard spellCard = CurrentSpellCard();
		if (spellCard == null)
		{
			return;
		}

		m_idText.text = spellCard.Definition.ID;
		m_ownedText.text = spellCard.IsOwned ? "Yes" : "No";
		m_unlockedText.text = spellCard.IsUnlocked ? "Yes" : "No";
		m_levelText.text = string.Format("{0} / {1}", spellCard.Level, spellCard.MaxLevel);
		// Duplicates are shown against the amount required for the next level, e.g. "3 / 5".
		m_duplicatesText.text = string.Format("{0} / {1}", spellCard.Duplicates, spellCard.DuplicatesRequiredForNextLevel());

		m_spellIDText.text = spellCard.Definition.SpellID;
		m_spellDescText.text = LocalisationStrings.GetFullSpellDescription(spellCard, spellCard.ActiveSpell.Definition);
	}

	SpellCard CurrentSpellCard()
	{
		return m_spellCards[m_spellCardNameDropdown.value];
	}

	public void ChangeSpellCard(bool increment)
	{
		int oldValue = m_spellCardNameDropdown.value;
		int optionsCount = m_spellCardNameDropdown.options.Count;
		if (increment)
			m_spellCardNameDropdown.value = (oldValue + 1 + optionsCount) % optionsCount;
		else
			m_spellCardNameDropdown.value = (oldValue - 1 + optionsCount) % optionsCount;
		Populate();
	}

	public void SetSpellCard(int index)
	{
		Populate();
	}

	public void PromoteSpellCard()
	{
		int levelsToAdd = 0;
		// Non-numeric input does nothing, not even a refresh. Zero or negative counts skip the
		// loop, and unowned cards are not levelled.
		if (int.TryParse(m_levelsInput.text, out levelsToAdd))
		{
			SpellCard spellCard = CurrentSpellCard();
			if (spellCard.IsOwned)
			{
				for (int i = 0; i < levelsToAdd; i++)
				{
					spellCard.LevelUp();
				}
			}

			Populate();
		}
	}

	public void LevelAllSpellCards()
	{
		int levelsToAdd = 0;
		if (int.TryParse(m_levelsInput.text, out levelsToAdd))
		{
			// Only owned cards gain levels, each by the parsed count.
			for (int i = 0; i < m_manager.SpellCards.Count; i++)
			{
				SpellCard spellCard = m_manager.SpellCards[i];
				if (spellCard.IsOwned)
				{
					for (int j = 0; j < levelsToAdd; j++)
					{
						spellCard.LevelUp();
					}
				}
			}

			Populate();
		}
	}

	public void AddDuplicatesAll()
	{
		int amount = 0;
		if (int.TryParse(m_duplicatesInput.text, out amount))
		{
			for (int i = 0; i < m_manager.SpellCards.Count; i++)
			{
				SpellCard spellCard = m_manager.SpellCards[i];
				// Unowned cards get no duplicates here, unlike AddDuplicates, which adds to the
				// selected card regardless of ownership.
				if (spellCard.IsOwned)
				{
					AddDuplicatesToSpellCard(spellCard, amount);
				}
			}

			Populate();
		}
	}

	void AddDuplicatesToSpellCard(SpellCard spellCard, int amount)
	{
		spellCard.AddDuplicates(amount);
	}

	public void AddDuplicates()
	{
		int amount = 0;
		if (int.TryParse(m_duplicatesInput.text, out amount))
		{
			AddDuplicatesToSpellCard(CurrentSpellCard(), amount);

			Populate();
		}
	}

	public void UnlockAllSpellCards()
	{
		for (int i = 0; i < m_manager.SpellCards.Count; i++)
		{
			SpellCard spellCard = m_manager.SpellCards[i];
			if (spellCard.CanBeUnlocked)
			{
				spellCard.Unlock();
			}
		}

		Populate();
	}

	public void BuyAllSpellCards()
	{
		for (int i = 0; i < m_manager.SpellCards.Count; i++)
		{
			SpellCard spellCard = m_manager.SpellCards[i];
			// Each card that can be unlocked is unlocked, and each card not owned then receives
			// one duplicate.
			if (spellCard.CanBeUnlocked)
			{
				spellCard.Unlock();
			}

			if (!spellCard.IsOwned)
			{
				spellCard.AddDuplicates(1);
			}
		}

		Populate();
	}

	public void BuySpellCard()
	{
		SpellCard spellCard = CurrentSpellCard();
		spellCard.Adopt();

		Populate();
	}

	public override void SaveProfile()
	{
		KeyValueStorage.SetValue("DebugSpellCards.SelectedSpellCard", m_spellCardNameDropdown.value);
	}

	public override void LoadProfile()
	{
		m_spellCardNameDropdown.value = (int)KeyValueStorage.GetValue("DebugSpellCards.SelectedSpellCard", 0);
	}

	private static int SortDropDown(SpellCard first, SpellCard second)
	{
		// Cards with different ownership are ordered owned first. Otherwise their IDs are compared
		// with string.CompareTo, which is culture-sensitive.
		if (first.IsOwned != second.IsOwned)
		{
			return first.IsOwned ? -1 : 1;
		}
		return first.Definition.ID.CompareTo(second.Definition.ID);
	}
}
