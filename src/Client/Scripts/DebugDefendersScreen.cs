/*
 * Debug tab for inspecting and editing the CharacterManager's defenders. Awake copies the
 * defenders into a local list sorted owned-first, then by ID. The name dropdown is rebuilt in that
 * same order on every Populate, so the dropdown's value is an index into that list. Populate fills
 * in the selected defender's stats, and Update refreshes its health and revive time every frame.
 * Most action methods change the selected defender or many defenders, then call Populate. The
 * selected index and duplicate amount persist through KeyValueStorage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using MelriLor.UI;
using MelriLor.Localisation;

public class DebugDefendersScreen : DebugMenuTab
{
	[SerializeField] private Dropdown m_defenderNameDropdown = null;
	[SerializeField] private Text m_idText = null;
	[SerializeField] private Text m_activeSpellIDText = null;
	[SerializeField] private Text m_passiveSpellIDText = null;
	[SerializeField] private SmartText m_spellActiveDescriptionText = null;
	[SerializeField] private SmartText m_spellPassiveDescriptionText = null;
	[SerializeField] private Text m_ownedText = null;
	[SerializeField] private Text m_unlockedText = null;
	[SerializeField] private Text m_assignedRoomText = null;
	[SerializeField] private Text m_healthText = null;
	[SerializeField] private InputField m_duplicatesInput = null;
	[SerializeField] private InputField m_levelsInput = null;
	[SerializeField] private Text m_duplicatesText = null;
	[SerializeField] private Text m_levelText = null;
	[SerializeField] private Text m_damageText = null;
	[SerializeField] private Text m_damageMultiplierText = null;
	[SerializeField] private Text m_cooldownText = null;
	[SerializeField] private Text m_attackRangeText = null;
	[SerializeField] private Text m_ReviveTimeText = null;
	[SerializeField] private Text m_movementSpeedText = null;
	[SerializeField] private Text m_healthRegenText = null;
	[SerializeField] private UberButton m_immortalButton = null;

	/// <summary>
	/// Sorted only once, in Awake. Later ownership changes update the "[X]" markers but never
	/// reorder the list, so its indices stay aligned with the dropdown.
	/// </summary>
	private List<Defender> defenders;
	private CharacterManager m_manager;


	public override void Awake()
	{
		base.Awake();

		m_manager = ManagerCollection.Get<CharacterManager>();
		defenders = new List<Defender>(m_manager.Defenders);
		defenders.Sort(SortDropDown);

		Populate();
	}

	void Update()
	{
		Defender defender = CurrentDefender();
		if(defender == null)
		{
			return;
		}

		m_healthText.text = string.Format("{0} ~ {1}", defender.Health, defender.MaxHealth);

		if (!defender.IsAlive())
		{
			// Time left until ReviveTime, measured against UTC now. Seconds is the TimeSpan's
			// seconds component (0–59), shown beside the definition's full revive time.
			System.TimeSpan timeRemaining = defender.ReviveTime - System.DateTime.UtcNow;
			m_ReviveTimeText.text = string.Format("{0} / {1}", timeRemaining.Seconds.ToString(), defender.Definition.ReviveTime.ToString());
		}
		else
		{
			m_ReviveTimeText.text = defender.Definition.ReviveTime.ToString();
		}
	}

	public void Populate()
	{
		List<string> names = new List<string>();
		for (int i = 0; i < defenders.Count; ++i)
		{
			Defender defender = defenders[i];
			// Owned defenders get an "[X]" prefix; the rest get "[]".
			string addString = defender.IsOwned ? "[X]" : "[]";
			string name = string.Format("{0}{1}", addString, MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate(LocalisationStrings.GetCharacterName(defender.Definition.ID)));
			names.Add(name);
		}

		// Rebuilt on each call so the ownership markers stay current.
		m_defenderNameDropdown.options = names.ConvertAll(option => new Dropdown.OptionData(option));

		Defender defenderData = CurrentDefender();

		if (defenderData == null)
		{
			return;
		}

		m_idText.text = defenderData.Definition.ID;

		m_ownedText.text = defenderData.IsOwned ? "Yes" : "No";
		m_unlockedText.text = defenderData.IsUnlocked ? "Yes" : "No";
		m_levelText.text = defenderData.Level.ToString();
		m_assignedRoomText.text = defenderData.IsAssigned() ? LocalisationStrings.GetRoomName(defenderData.EnvironmentIndex, defenderData.RoomIndex) : "Not Assigned";
		UpdateSpellText(defenderData);

		m_duplicatesText.text = string.Format("{0} / {1}", defenderData.Duplicates, defenderData.DuplicatesRequiredForNextLevel());
		// Passing 1.0 shows what the defender's damage modifiers make of one unit of damage,
		// displayed as a multiplier.
		m_damageMultiplierText.text = string.Format("x{0}", defenderData.ModifyAttackDamage(1.0f));
		m_damageText.text = string.Format("{0} ~ {1}", defenderData.Definition.MinDamage, defenderData.Definition.MaxDamage);
		m_cooldownText.text = defenderData.DetermineAttackCooldownTime().ToString();
		m_attackRangeText.text = defenderData.Definition.AttackRange.ToString();
		m_movementSpeedText.text = defenderData.Definition.MovementSpeed.ToString();
		m_healthRegenText.text = defenderData.Definition.HealthRegenPerSecond.ToString();

		// Resynced from the manager's flag on each refresh.
		m_immortalButton.IsCTA = ManagerCollection.Get<CharacterManager>().DefendersImmortal;
	}

	private void UpdateSpellText(Defender defender)
	{
		UpdateSpellText(m_activeSpellIDText, defender.ActiveSpell);
		UpdateSpellText(m_passiveSpellIDText, defender.PassiveSpell);

		m_spellActiveDescriptionText.text = LocalisationStrings.GetFullSpellDescription(defender, defender.ActiveSpell.Definition);
		m_spellPassiveDescriptionText.text = LocalisationStrings.GetFullSpellDescription(defender, defender.PassiveSpell.Definition);
	}

	private void UpdateSpellText(Text textControl, ISpell spell)
	{
		textControl.text = spell.Definition.ID;
	}

	/// <summary>
	/// Only defenders assigned to a room are killed; every defender is revived in
	/// ReviveAllDefenders.
	/// </summary>
	public void KillAllDefenders()
	{
		for(int i = 0; i < m_manager.Defenders.Count; ++i)
		{
			Defender character = m_manager.Defenders[i];
			if (character.IsAssigned())
			{
				character.Kill();
			}
		}
		Populate();
	}

	public void PromoteDefender()
	{
		// Non-numeric text changes nothing. A zero or negative amount runs no level-ups but still
		// refreshes.
		int amount = 0;
		if (int.TryParse(m_levelsInput.text, out amount))
		{
			Defender data = CurrentDefender();
			for (int i = 0; i < amount; ++i)
			{
				data.LevelUp();
			}
			Populate();
		}
	}

	public void ReviveAllDefenders()
	{
		for (int i = 0; i < m_manager.Defenders.Count; ++i)
		{
			m_manager.Defenders[i].Revive();
		}
		Populate();
	}

	public void AddDuplicatesAll()
	{
		int amount = 0;
		if (int.TryParse(m_duplicatesInput.text, out amount))
		{
			// Applies only to the defenders the manager reports as owned.
			List<Defender> data = m_manager.GetOwnedDefenders();
			for(int i = 0; i < data.Count; ++i)
			{
				AddDuplicatesToDefender(data[i], amount);
			}
			
			Populate();
		}
	}

	public void AddLevelAll()
	{
		int amount = 0;
		if (int.TryParse(m_levelsInput.text, out amount))
		{
			List<Defender> data = m_manager.GetOwnedDefenders();
			for (int i = 0; i < data.Count; ++i)
			{
				for (int j = 0; j < amount; ++j)
				{
					data[i].LevelUp();
				}
			}

			Populate();
		}
	}

	public void UnlockAllDefenders()
	{
		for (int i = 0; i < m_manager.Defenders.Count; ++i)
		{
			Defender defender = m_manager.Defenders[i];
			if (defender.CanBeUnlocked)
			{
				defender.Unlock();
			}
		}

		Populate();
	}

	/// <summary>
	/// Unlocks whatever can be unlocked, then gives one duplicate to each defender not already
	/// owned.
	/// </summary>
	public void BuyAllDefenders()
	{
		for (int i = 0; i < m_manager.Defenders.Count; ++i)
		{
			Defender defender = m_manager.Defenders[i];
			if (defender.CanBeUnlocked)
			{
				defender.Unlock();
			}

			if (!defender.IsOwned)
			{
				defender.AddDuplicates(1);
			}
		}

		Populate();
	}

	// Change the selected defender in the dropdown
	public void ChangeDefender(bool increment)
	{
		int current = m_defenderNameDropdown.value;
		int max = m_defenderNameDropdown.options.Count;

		if (increment)
		{
			// The index wraps around. With 5 options, moving forward from index 4 gives (4 + 1 +
			// 5) % 5 = 0, and moving back from 0 gives (0 - 1 + 5) % 5 = 4. Adding max keeps the
			// left side non-negative before the modulo.
			m_defenderNameDropdown.value = (current + 1 + max) % max;
		}
		else
		{
			m_defenderNameDropdown.value = (current - 1 + max) % max;
		}

		Populate();
	}

	public void SetDefender(int index)
	{
		// Populate reads the selection from the dropdown's value rather than from this argument.
		Populate();
	}

	public void ChangeHealth(bool increment)
	{
		Defender data = CurrentDefender();
		if (increment)
		{
			// Heals or damages the selected defender by a fixed 50 with DamageType.None.
			data.Heal(new DamageInfo(50, DamageType.None));
		}
		else
		{
			data.Damage(new DamageInfo(50, DamageType.None));
		}

		Populate();
	}
	
	public void AddDuplicates()
	{
		int amount = 0;
		if (int.TryParse(m_duplicatesInput.text, out amount))
		{
			AddDuplicatesToDefender(CurrentDefender(), amount);
			Populate();
		}
	}

	private void AddDuplicatesToDefender(Defender defender, int amount)
	{
		defender.AddDuplicates(amount);
	}

	public void ToggleDefenderImmortality()
	{
		// The new state is also saved through the manager's profile.
		m_immortalButton.IsCTA = !m_immortalButton.IsCTA;
		ManagerCollection.Get<CharacterManager>().DefendersImmortal = m_immortalButton.IsCTA;
		ManagerCollection.Get<CharacterManager>().SaveProfile();
	}

	public void BuyDefender()
	{
		Defender data = CurrentDefender();
		data.Adopt();
		Populate();
	}

	public void RandomAssignDefender()
	{
		// Unity's integer Random.Range excludes its maximum, so this picks one of the unlocked
		// groups; the room is chosen the same way among that group's unlocked generators. The
		// OwnAuditDefense setup assigns the defender only if the group is purchased and the
		// generator is owned; otherwise nothing is assigned.
		int environmentIndex = UnityEngine.Random.Range(0, SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GeneratorGroupsUnlocked);

		if (SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GetCurrencyGeneratorGroup(environmentIndex).IsPurchased)
		{
			int roomIndex = UnityEngine.Random.Range(0, SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GetCurrencyGeneratorGroup(environmentIndex).CountUnlockedGenerators());

			if (SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.IsGeneratorOwned(environmentIndex, roomIndex))
			{
				DefenseSetup defenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(DefenseSetupType.OwnAuditDefense);
				defenseSetup.AssignCharacter(CurrentDefender(), environmentIndex, roomIndex);
			}
		}

		Populate();
	}

	public void RandomAssignAll()
	{
		// Get a list of slots that aren't asigned
		int numberOfGenerators = SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GeneratorGroupsUnlocked;
		// Maps each unlocked group index to room indices 0 up to its unlocked generator count,
		// from which rooms held by assigned defenders are then removed.
		Dictionary<int, List<int>> allSlots = new Dictionary<int, List<int>>();
		
		for (int i = 0; i < SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GeneratorGroupsUnlocked; ++i)
		{
			List<int> indexes = new List<int>();

			for (int j = 0; j < SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GetCurrencyGeneratorGroup(i).CountUnlockedGenerators(); ++j)
			{
				indexes.Add(j);
			}

			allSlots.Add(i, indexes);
		}

		List<Defender> owneredDefenders = new List<Defender>(ManagerCollection.Get<CharacterManager>().Defenders);

		for (int i = 0; i < owneredDefenders.Count; ++i)
		{
			Defender defender = owneredDefenders[i];

			if (defender.IsAssigned())
			{
				allSlots[defender.EnvironmentIndex].Remove(defender.RoomIndex);
			}
		}

		DefenseSetup defenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(DefenseSetupType.OwnAuditDefense);
		int environmentIndex = 0;
		int roomIndex = 0;

		// Shuffled defenders are taken from the end, and ones already assigned are skipped. The
		// group/room cursor only moves forward across defenders, so each free slot is filled at
		// most once. Assignment stops when the cursor passes the last group or the defenders run
		// out.
		ArrayExtensions.Shuffle(owneredDefenders);
		while (owneredDefenders.Count > 0 && environmentIndex < numberOfGenerators)
		{
			Defender defender = owneredDefenders[owneredDefenders.Count - 1];
			owneredDefenders.RemoveAt(owneredDefenders.Count - 1);
			if (defender.IsAssigned())
			{
				continue;
			}
			
			while (true)
			{
				// Example: two groups of three rooms, with room 1 of group 0 taken, leave {0: [0,
				// 2], 1: [0, 1, 2]}. The first defender gets (0, 0) and the cursor moves to (0,
				// 1). The next defender skips room 1, gets (0, 2), and the cursor wraps to (1, 0).
				if (allSlots.ContainsKey(environmentIndex))
				{
					if (allSlots[environmentIndex].Count == 0)
					{
						environmentIndex++;
						// This continue skips the end check below. The next pass then finds no key
						// past the last group, takes the else branch, which advances the cursor
						// again, and reaches the check.
						continue;
					}
					else
					{
						if (allSlots[environmentIndex].Contains(roomIndex))
						{
							defenseSetup.AssignCharacter(defender, environmentIndex, roomIndex);
							roomIndex++;
							if(roomIndex >= SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GetCurrencyGeneratorGroup(environmentIndex).CountUnlockedGenerators())
							{
								roomIndex = 0;
								environmentIndex++;
							}
							break;
						}
						else
						{
							roomIndex++;
							if (roomIndex >= SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.GetCurrencyGeneratorGroup(environmentIndex).CountUnlockedGenerators())
							{
								roomIndex = 0;
								environmentIndex++;
							}
						}
					}
				}
				else
				{
					roomIndex = 0;
					environmentIndex++;
				}

				if(environmentIndex >= numberOfGenerators)
				{
					break;
				}
			}
		}

		Populate();
	}

	/// <summary>
	/// Indexes the sorted list with the dropdown value, which relies on the options matching that
	/// list one to one.
	/// </summary>
	private Defender CurrentDefender()
	{
		return defenders[m_defenderNameDropdown.value];
	}

	public void ResetSpell()
	{
	}

	public void ReduceCooldown()
	{
	}

	/// <summary>
	/// Filters the manager's defenders by IsOwned, keeping their order.
	/// </summary>
	private List<Defender> OwnedDefenders()
	{
		List<Defender> owned = new List<Defender>();

		for (int i = 0; i < m_manager.Defenders.Count; ++i)
		{
			if (m_manager.Defenders[i].IsOwned)
				owned.Add(m_manager.Defenders[i]);
		}

		return owned;
	}

	public override void SaveProfile()
	{
		// Only the selection index and the duplicate amount are stored; the levels input is not.
		KeyValueStorage.SetValue("DebugDefenders.SelectedDefender", m_defenderNameDropdown.value);
		KeyValueStorage.SetValue("DebugDefenders.DuplicateAmount", m_duplicatesInput.text);
	}

	public override void LoadProfile()
	{
		// Defaults to index 0 and a duplicate amount of "25".
		m_defenderNameDropdown.value = (int)KeyValueStorage.GetValue("DebugDefenders.SelectedDefender", 0);
		m_duplicatesInput.text = (string)KeyValueStorage.GetValue("DebugDefenders.DuplicateAmount", "25");
	}

	/// <summary>
	/// Owned defenders sort before unowned ones. Within each group, defenders are ordered by
	/// definition ID using string CompareTo.
	/// </summary>
	private static int SortDropDown(Defender a, Defender b)
	{
		if(a.IsOwned != b.IsOwned)
		{
			if(a.IsOwned)
			{
				return -1;
			}
			return 1;
		}

		return a.Definition.ID.CompareTo(b.Definition.ID);
	}
}
