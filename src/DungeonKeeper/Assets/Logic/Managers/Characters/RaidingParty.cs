/*
 * Manages one raid's raiders. BeginRaid or BeginPvPRaid builds them into a spawn queue. Update,
 * called each frame, spawns from that queue, advances projectiles and every raider, and moves
 * raiders whose health reaches zero to the dead list. Queued raiders are already in AliveRaiders
 * before they spawn. In timed raids each delay counts from the previous spawn; PvP raids queue -1,
 * which turns off automatic spawning and leaves it to SpawnNext or Spawn(character).
 */
using System;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Core;
using UnityEngine;

public sealed class RaidingParty
{
	/// <summary>
	/// Pairs a queued raider with the seconds to wait after the previous spawn.
	/// </summary>
	private struct SpawnDelay
	{
		public Raider Raider;

		public float DelaySeconds;

		public SpawnDelay(Raider raider, float delaySeconds)
		{
			Raider = raider;
			DelaySeconds = delaySeconds;
		}
	}

	private List<Raider> m_aliveRaiders = new List<Raider>();

	private List<Raider> m_deadRaiders = new List<Raider>();

	private ProjectileManager m_projectiles = new ProjectileManager();

	private List<SpawnDelay> m_spawner = new List<SpawnDelay>();

	/// <summary>
	/// A negative value turns automatic spawning off.
	/// </summary>
	private float m_nextSpawnTime;

	private float m_spawnTimeElapsed;

	public List<Raider> AliveRaiders => m_aliveRaiders;

	public List<Raider> DeadRaiders => m_deadRaiders;

	public int TotalRaiderCount => m_deadRaiders.Count + m_aliveRaiders.Count;

	public void BeginRaid(RaidDefinition raidDefinition, int levelOffset, CurrencyGeneratorGroup environment)
	{
		List<RaidDefinition.RaidCharacterDefinition> raiderDefinitions = raidDefinition.RaiderDefinitions;
		for (int i = 0; i < raiderDefinitions.Count; i++)
		{
			CharacterDefinition definitionByStringId = ManagerCollection.Get<CharacterManager>().CharacterDatabase.GetDefinitionByStringId(raiderDefinitions[i].Id, true);
			// Example: level 3 with an offset of -3 gives 0, so the entry is skipped, though its
			// index i is still used up.
			int level = Mathf.Min(raiderDefinitions[i].Level + levelOffset, definitionByStringId.MaxLevel);
			if (level > 0)
			{
				Raider raider = new Raider(ManagerCollection.Get<CharacterManager>(), definitionByStringId, level, i, environment);
				m_aliveRaiders.Add(raider);
				float delaySeconds = raiderDefinitions[i].DelaySeconds;
				// The first queued raider spawns on the first update.
				if (m_spawner.Count == 0)
				{
					delaySeconds = 0f;
				}
				m_spawner.Add(new SpawnDelay(raider, delaySeconds));
			}
		}
		RefreshAutoSpawnTimer();
	}

	public void BeginPvPRaid(List<Character> raiders, PvPRaidSetup environment)
	{
		for (int i = 0; i < raiders.Count; i++)
		{
			CharacterDefinition definition = raiders[i].Definition;
			Raider raider = new Raider(ManagerCollection.Get<CharacterManager>(), definition, raiders[i].Level, i, environment);
			m_aliveRaiders.Add(raider);
			m_spawner.Add(new SpawnDelay(raider, -1f));
		}
		m_nextSpawnTime = -1f;
	}

	public int SpawnQueueCount()
	{
		return m_spawner.Count;
	}

	public Character GetCharacterInSpawnQueue(int index)
	{
		Character result = null;
		if (index >= 0 && index < m_spawner.Count)
		{
			result = m_spawner[index].Raider;
		}
		return result;
	}

	public Raider SpawnNext()
	{
		// The queue must not be empty, since indexing an empty List throws.
		SpawnDelay spawnDelay = m_spawner[0];
		m_spawner.RemoveAt(0);
		Raider raider = spawnDelay.Raider;
		raider.Spawn();
		// Restarts the timer for the new head of the queue.
		RefreshAutoSpawnTimer();
		return raider;
	}

	public Raider Spawn(Character character)
	{
		Raider result = null;
		int spawnerIndex = -1;
		if (character != null)
		{
			for (int i = 0; i < m_spawner.Count; i++)
			{
				// Spawns the first queued raider with the same definition; a null character or no
				// match returns null.
				if (m_spawner[i].Raider.Definition == character.Definition)
				{
					spawnerIndex = i;
					break;
				}
			}
		}
		if (spawnerIndex != -1)
		{
			SpawnDelay spawnDelay = m_spawner[spawnerIndex];
			m_spawner.RemoveAt(spawnerIndex);
			result = spawnDelay.Raider;
			result.Spawn();
			RefreshAutoSpawnTimer();
		}
		return result;
	}

	public void CleanUp()
	{
		for (int i = 0; i < AliveRaiders.Count; i++)
		{
			Raider raider = AliveRaiders[i];
			raider.StopAllEffects();
			raider.LeaveAttackSlot();
		}
		for (int j = 0; j < DeadRaiders.Count; j++)
		{
			Raider raider = DeadRaiders[j];
			raider.StopAllEffects();
		}
		m_projectiles.Clear();
		m_aliveRaiders.Clear();
		m_deadRaiders.Clear();
		m_spawner.Clear();
	}

	public void Update(double deltaTime, bool canDie)
	{
		UpdateSpawnQueue(deltaTime);
		m_projectiles.Update(deltaTime);
		// Puts the front-most raiders first; the difference is scaled by 1000 and truncated, so
		// positions within 0.001 compare equal.
		m_aliveRaiders.Sort((Raider a, Raider b) => (int)((b.RoomPosition - a.RoomPosition) * 1000f));
		for (int i = 0; i < m_aliveRaiders.Count; i++)
		{
			Raider raider = m_aliveRaiders[i];
			raider.Update(deltaTime);
			raider.UpdateTime(deltaTime);
			// Ranged attacks queued during the raider's update become projectiles here.
			while (raider.HasProjectilesQueued())
			{
				Character.ProjectileSpawn projectileSpawn = raider.DequeueProjectile();
				m_projectiles.Spawn(raider, projectileSpawn.Target);
			}
		}
		for (int j = 0; j < m_deadRaiders.Count; j++)
		{
			m_deadRaiders[j].Update(deltaTime);
			m_deadRaiders[j].UpdateTime(deltaTime);
		}
		// With canDie false, raiders at zero health stay in the alive list.
		if (!canDie)
		{
			return;
		}
		// Going backwards keeps RemoveAt from skipping the next raider.
		for (int i = m_aliveRaiders.Count - 1; i >= 0; i--)
		{
			if (m_aliveRaiders[i].Health <= 0f)
			{
				m_aliveRaiders[i].LeaveAttackSlot();
				m_deadRaiders.Add(m_aliveRaiders[i]);
				m_aliveRaiders.RemoveAt(i);
			}
		}
	}

	private void RefreshAutoSpawnTimer()
	{
		if (m_spawner.Count > 0)
		{
			m_spawnTimeElapsed = 0f;
			m_nextSpawnTime = m_spawner[0].DelaySeconds;
		}
	}

	private void UpdateSpawnQueue(double deltaTime)
	{
		if (m_spawner.Count > 0 && m_nextSpawnTime >= 0f)
		{
			m_spawnTimeElapsed += (float)deltaTime;
			// At most one raider spawns per update.
			if (m_spawnTimeElapsed >= m_nextSpawnTime)
			{
				SpawnNext();
			}
		}
	}
}
