using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// This class manages the tap damage system. A tap on the screen is projected into
/// the environment; the closest enemy character receives tap damage, and defenders
/// or traps near the tap are poked.
/// </summary>
public class TapDamageManager : MonoBehaviour, IInitialised
{
	[SerializeField, FormerlySerializedAs("m_tapInterval")]
	private float m_tapDamageInterval = 0.1f;
	[SerializeField]
	private float m_tapSpellInterval = 0.1f;

	// Defined with how the animation on the tap damage object
	// plays.
	private const int MAX_TAP_DAMAGE_VISUALS = 4;

	// Prevent infinite tap clicking. You have to waste 1/30 of a second between taps
	private const float MIN_TAP_INTERVAL = 0.034f;

	[SerializeField]
	private TapDamageAnimator m_tapDamageVisuals = null;

	private RaidManager m_raidManager;

	// Cycle through different tap damage animations.
	private int m_currentTapDamageAnimation = 0;

	// Timer for tap damage and spell.
	private float m_timeElapsed = 0.0f;

	private List<TapDamageAnimator> m_tapDamageAnimators = new List<TapDamageAnimator>(MAX_TAP_DAMAGE_VISUALS);

	public void Initialise()
	{
		for (int i = 0; i < MAX_TAP_DAMAGE_VISUALS; i++)
		{
			TapDamageAnimator animator = Instantiate(m_tapDamageVisuals);
			animator.transform.SetParent(transform, false);
			m_tapDamageAnimators.Add(animator);
		}

		m_raidManager = ManagerCollection.Get<RaidManager>();
	}

	public void Shutdown()
	{

	}

	private void Update()
	{
		m_timeElapsed += Time.deltaTime;
	}

	// Finds a free tap damage visual and positions it in the game.
	private void SpawnTapDamageVisual(Transform room, Transform target, Vector3 spawnPosition)
	{
		TapDamageAnimator freeAnimator = null;
		int activeIndex = 0;
		// Find an unused object to play the animation.
		for (int i = 0; i < m_tapDamageAnimators.Count; i++)
		{
			if (!m_tapDamageAnimators[i].Visible)
			{
				activeIndex = i;
				break;
			}
		}

		freeAnimator = m_tapDamageAnimators[activeIndex];

		m_tapDamageAnimators[activeIndex] = m_tapDamageAnimators[m_tapDamageAnimators.Count - 1];
		m_tapDamageAnimators[m_tapDamageAnimators.Count - 1] = freeAnimator;

		// Setup the Tap damage visual so it is positioned over the clicked character
		// In case we have different roomLocators
		freeAnimator.transform.SetParent(room, false);
		freeAnimator.transform.position = spawnPosition;
		// Play the next animation.
		m_currentTapDamageAnimation = freeAnimator.PlayNext(m_currentTapDamageAnimation);
	}

	// Attempts to poke the enemy at the characterLocator. If the screen position
	// intersects the attacker.
	public bool TryTap(Vector3 screenPosition, RaidLocators locators, int roomIndex)
	{
		// Prevent too many taps per second
		if (m_timeElapsed < MIN_TAP_INTERVAL)
		{
			return false;
		}

		// Project tapped point onto the plane through the attacker locator
		Vector3 tappedPosition = transform.position;
		Camera cameraRef = SingletonInstance<Cameras>.Instance.EnvironmentCamera;
		screenPosition = new Vector3(screenPosition.x, screenPosition.y, cameraRef.nearClipPlane);
		Ray screentoCamera = cameraRef.ScreenPointToRay(screenPosition);
		// intersecting plane (attacker forward, position attacker position)
		Plane intersectionPlane = new Plane(-locators.AttackerLocator.transform.forward, locators.AttackerLocator.transform.position);
		float hitDistance;
		if (intersectionPlane.Raycast(screentoCamera, out hitDistance))
		{
			tappedPosition = screentoCamera.GetPoint(hitDistance);
		}

		bool tapped = false;

		bool tappedMonster = TapEnemyMonster(tappedPosition, locators, roomIndex);
		if (tappedMonster)
		{
			SingletonInstance<SwipeController>.Instance.DisableSwipeForSeconds(1.0f);
			tapped = true;
		}

		bool tappedDefender = PokeDefender(tappedPosition, locators, roomIndex);
		if (tappedDefender)
		{
			tapped = true;
		}

		bool tappedTrap = PokeTrap(tappedPosition, locators, roomIndex);
		if (tappedTrap)
		{
			tapped = true;
		}
		
		if (tapped)
		{
			m_timeElapsed = 0.0f;
		}
		return tapped;
	}

	private bool TapEnemyMonster(Vector3 tappedPosition, RaidLocators locators, int roomIndex)
	{
		RaidCharacter target = null;

		//Tap Rate limit handling
		if (m_timeElapsed < m_tapDamageInterval)
		{
			return false;
		}

		Vector3 targetLocation;
		if (EnvironmentManager.IsInOwnDungeon)
		{
			target = GetClosestToTap<RaidAttacker>(out targetLocation, tappedPosition, locators.AttackerLocator);
		}
		else
		{
			// This is the PVP attack mode, so if we reached a room that is passed the player one we cannot tap it.
			if (roomIndex > m_raidManager.GetCurrentPvPRaid().RoomIndexReached)
			{
				return false;
			}

			target = GetClosestToTap<RaidDefender>(out targetLocation, tappedPosition, locators.DefenderLocator);
		}

		if (target != null)
		{
			// Spawn a Tap flash
			SpawnTapDamageVisual(transform, target.transform, targetLocation);

			ApplyTapDamage(target.Character);

			return true;
		}

		return false;
	}

	private bool PokeTrap(Vector3 tappedPosition, RaidLocators locators, int roomIndex)
	{
		if (!EnvironmentManager.IsInOwnDungeon)
		{
			return false;
		}

		Vector3 pokePosition;
		bool directHit = true;
		RaidTrap target = GetClosestToTap<RaidTrap>(out pokePosition, tappedPosition, locators.TrapLocator, directHit);

		if (target != null)
		{
			bool interacted = PokeRaidCharacter(target, directHit);

			return interacted;
		}

		return false;
	}

	private bool PokeDefender(Vector3 tappedPosition, RaidLocators locators, int roomIndex)
	{
		if (!EnvironmentManager.IsInOwnDungeon)
		{
			return false;
		}

		Vector3 pokePosition;
		bool directHit = true;
		RaidDefender target = GetClosestToTap<RaidDefender>(out pokePosition, tappedPosition, locators.DefenderLocator, directHit);

		// As we currently don't fix the position or direction hit, we may miss close characters and have
		// to fallback to a relaxed position check.
		if (target == null)
		{
			directHit = false;
			target = GetClosestToTap<RaidDefender>(out pokePosition, tappedPosition, locators.DefenderLocator, directHit);
		}

		if (target != null)
		{
			bool interacted = PokeRaidCharacter(target, directHit);

			return interacted;
		}

		return false;
	}

	private T GetClosestToTap<T>(out Vector3 targetPosition, Vector3 tappedPosition, Transform container, bool mustBeTapped = false) where T : RaidCharacter
	{
		T target = null;
		targetPosition = Vector3.zero;
		if (container == null)
		{
			return null;
		}

		float closestDist = float.PositiveInfinity;

		//should only be 1 child
		for (int i = 0; i < container.transform.childCount; i++)
		{
			Transform child = container.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}

			T characterInContainer = child.GetComponent<T>();
			if (characterInContainer == null)
			{
				continue;
			}

			int spellTargetEnvIndex = characterInContainer.Character.EnvironmentIndex;
			if (spellTargetEnvIndex != EnvironmentManager.CurrentEnvironmentIndex)
			{
				continue;
			}

			// Skip characters that can't be targeted
			if (!characterInContainer.Character.IsTargetable())
			{
				continue;
			}

			CharacterBounds characterBounds = child.GetComponentInChildren<CharacterBounds>();

			Vector3 tappedPositionOfCharacter;

			if (characterBounds != null)
			{
				// Finds the closest character to the tap. If the circle from where
				// the tap occurred contains any of the characters it will select
				// the character whose center is the closest to the tap.
				Bounds characterBoundingBox = characterBounds.GetBounds();

				// Make sure the x and y coordinates of the radius location are the same as the
				// character bounding box center location so the z check doesn't stop the radius
				// being inside the bounds.
				Vector3 characterBoundsZPos = tappedPosition;
				characterBoundsZPos.z = characterBoundingBox.center.z;

				if (mustBeTapped && !characterBoundingBox.Contains(characterBoundsZPos))
				{
					continue;
				}

				tappedPositionOfCharacter = characterBoundingBox.center;
			}
			else
			{
				tappedPositionOfCharacter = child.position;
			}

			float dist = Vector3.Distance(tappedPositionOfCharacter, tappedPosition);
			if (dist < closestDist)
			{
				target = characterInContainer;
				targetPosition = tappedPositionOfCharacter;
				closestDist = dist;
			}
		}

		return target;
	}

	private bool PokeRaidCharacter(RaidCharacter target, bool directHit)
	{
		if (target == null)
		{
			return false;
		}

		bool interacted = false;

		if (m_timeElapsed > m_tapSpellInterval)
		{
			target.Character.OnTap();
			interacted = true;
		}

		if (directHit)
		{
			target.SoundController.PlayPokeSound();
		}

		return interacted;
	}

    public int CalculateTapDamage(int environment, int room)
    {
		//Figure out which grid tapdamage with or without dungeonentermultiplier
        float tapDamage = 0.0f;
        if (EnvironmentManager.IsInOwnDungeon)
        {
            string levelID = "LVL000";
            Clicker.Core.CurrencyGenerator generator = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().GetGenerator(environment, room);

            if (generator != null)
            {
                levelID = generator.CurrentLevel.ID;
            }

            TapDamageDefinition tapDefinition = ManagerCollection.Get<DatabaseManager>().TapDamageDatabase.GetDefinitionByStringId(levelID, true);
            tapDamage = tapDefinition.BaseTapDamage;
        }
        else
        {
            tapDamage = ManagerCollection.Get<DatabaseManager>().PVPRaidValues.BaseTapDamage;
        }

        float globalMultiplier = ManagerCollection.Get<CharacterEffectManager>().GlobalTapDamageMultiplier(EnvironmentManager.IsInOwnDungeon);
        tapDamage *= globalMultiplier;

        if (EnvironmentManager.IsInOwnDungeon)
        {
            float roomMultiplier = ManagerCollection.Get<CharacterEffectManager>().RoomTapDamageMultiplier(environment, room);
            tapDamage *= roomMultiplier;
        }

        float tapMultiplier = 1.0f;
        if (EnvironmentManager.IsInOwnDungeon)
        {
            Defender defender = ManagerCollection.Get<CharacterManager>().GetDefender(environment, room);
            if (defender != null)
            {
                tapMultiplier = defender.CalculateTapDamageMultiplier();
                tapDamage *= tapMultiplier;
            }
        }
        else
        {
            PredicateEnumerator<Raider, int> raiders = ManagerCollection.Get<RaidManager>().RaidersInRoom(environment, room);
            while (raiders.MoveNext())
            {
				Raider raider = raiders.Current;
				tapMultiplier += raider.CalculateTapDamageMultiplier() - 1;
			}
            tapDamage *= tapMultiplier;
        }

        return Mathf.FloorToInt(tapDamage);
    }

    public static void TriggerOnTapDamageForCharactersInRoom(int environment, int room)
    {
        if (EnvironmentManager.IsInOwnDungeon)
        {
            Defender defender = ManagerCollection.Get<CharacterManager>().GetDefender(environment, room);

            if (defender != null)
            {
                defender.ActiveSpell.OnTapDamage();
                defender.PassiveSpell.OnTapDamage();
            }
        }
        else
        {
            PredicateEnumerator<Raider, int> raiders = ManagerCollection.Get<RaidManager>().RaidersInRoom(environment, room);
            while (raiders.MoveNext())
            {
				Raider raider = raiders.Current;
				raider.ActiveSpell.OnTapDamage();
				raider.PassiveSpell.OnTapDamage();
			}
        }
    }

    private void ApplyTapDamage(ISpellTarget target)
    {
        if (target == null)
        {
            return;
        }

		//Dont do tapdamage when you are on defensescreen for own pvp defense
	    if (ManagerCollection.Get<DefenseSetupManager>().SetupType == DefenseSetupType.OwnPvPDefense)
	    {
		    return;
	    }

        int tapDamage = CalculateTapDamage(target.EnvironmentIndex, target.RoomIndex);

		if (ManagerCollection.Get<CharacterEffectManager>().HasGlobalTapDamageMultiplier(EnvironmentManager.IsInOwnDungeon))
		{
			target.Damage(new DamageInfo(tapDamage, DamageType.TapBuffed));
		}
		else
		{
			target.Damage(new DamageInfo(tapDamage, DamageType.Tap));
		}

        TriggerOnTapDamageForCharactersInRoom(target.EnvironmentIndex, target.RoomIndex);

	    if (target is Raider)
	    {
		    ManagerCollection.Get<MissionManager>().Tracker.OnTapRaider();
	    }

		ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.AttackHit_Tap, null, null, false, false, false);
    }
}
