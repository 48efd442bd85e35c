/*
 * Creates, places and schedules courier presents from a pool. Basic presents use a game-time
 * counter: UpdateDelta adds elapsed time while the basic area is available, a spawn is allowed
 * once that time passes a randomly drawn threshold, and CreateBasicPresent resets both. IVI
 * presents use a wall-clock time saved to key-value storage, and they also need their area
 * unlocked, a rewarded video ready and a connection. LoadData must run before LoadProfile and the
 * create methods, which read the spawning database. Initialise must run before UpdateDelta, which
 * reads the basic area state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using Clicker.Core;

public class PresentFactory : MonoBehaviour, IInitialised
{
		#region Static Keys
		/// <summary>
		/// Storage keys under which the next IVI spawn time and the IVI unlock flag are kept.
		/// </summary>
		private static string IVIPresentSpawnTime = "PresentFactory.LastIviSpawn";
		private static string IVIPresentUnlocked = "PresentFactory.IVIUnlocked";
		#endregion

		[SerializeField] float m_MinimumZOffset = -50f;
		[SerializeField] float m_MaximumZOffset = 50f;

		[SerializeField] float m_MinimumYOffset = -50f;
		[SerializeField] float m_MaximumYOffset = -45f;

		[SerializeField] private BasePresent m_iviCourierPresentTemplate;
		[SerializeField] private BasePresent m_courierPresentTemplate;

		[SerializeField] private PresentPool m_pool;
		[SerializeField] private PresentFactoryIVIData m_iviSpellData;

		private PresentDatabase m_database;
		private PresentSpawningDatabase m_spawningDatabase;
		/// <summary>
		/// Game time accumulated toward the next basic spawn; reset to zero on each basic spawn.
		/// </summary>
		private double m_basicSpawnDelta;
		/// <summary>
		/// Random threshold that the accumulated time must strictly exceed before a basic spawn is
		/// allowed.
		/// </summary>
		private double m_nextBasicSpawnDelta;
		private DateTime m_nextIviSpawnTime;
		private bool m_iviUnlocked;
		private IGameAreaState m_areaState;
		private List<PresentDefinition> m_definitionList = new List<PresentDefinition>();

		public bool CanSpawnPresent { get { return CanSpawnBasicPresent || CanSpawnIVIPresent; } }

		public bool CanSpawnBasicPresent { get { return m_nextBasicSpawnDelta < m_basicSpawnDelta; } }

		public bool CanSpawnIVIPresent
		{
				get
				{ 
						// All four conditions must hold: the scheduled time has passed, the IVI
						// area is available, a video is ready, and the internet check passes.
						return m_nextIviSpawnTime < DKCTime.UtcNow &&
								ManagerCollection.Get<GameAreaManager> ().GetArea (GameAreas.IVIPresents).IsAvailable &&
								ManagerCollection.Get<AdvertisingManager> ().CurrentVideoAvailability == AdvertisingManager.VideoAvailability.VideoReady &&
								ManagerCollection.Get<OnlineServiceManager>().IsInternetConnected(true);
				}
		}

		public PresentDatabase PresentDatabase { get {return m_database;} }

		private void Awake ()
		{
				// Starting at the largest double keeps CanSpawnBasicPresent false until
				// LoadProfile draws a real first threshold.
				m_nextBasicSpawnDelta = double.MaxValue;
		}

		public void Initialise()
		{
				m_areaState = ManagerCollection.Get<GameAreaManager> ().GetArea (GameAreas.BasicPresents);
		}

		public void Shutdown()
		{
		}

		private void AreaUnlock(IGameAreaState state)
		{
				// Reacts only to the IVI area becoming available. It never brings a scheduled
				// spawn earlier; it only pushes the spawn out to at least a random first-spawn
				// delay from now.
				if (state.GameArea == GameAreas.IVIPresents && state.IsAvailable)
				{
						DateTime firstSpawnTime = DateTime.UtcNow + new TimeSpan(0, 0, (int)UnityEngine.Random.Range(m_spawningDatabase.IviPresentFirstSpawnTimeMin, m_spawningDatabase.IviPresentFirstSpawnTimeMax));
						if (firstSpawnTime > m_nextIviSpawnTime)
								m_nextIviSpawnTime = firstSpawnTime;

						// Unsubscribes after the first unlock so this runs once, and the saved
						// flag stops PostLoadProfile from subscribing in later loads.
						ManagerCollection.Get<GameAreaManager> ().OnGameAreaUpdated -= AreaUnlock;
						m_iviUnlocked = true;
						SaveProfile();
				}
		}

		public void LoadData(IDataLoader loader)
		{
				loader.Load ("Data/PresentDatabase", ref m_database);
				loader.Load ("Data/PresentSpawningDatabase", ref m_spawningDatabase);
		}

		#region Load and Save Profile
		public void SaveProfile()
		{
				KeyValueStorage.SetValue(IVIPresentSpawnTime, m_nextIviSpawnTime);
				KeyValueStorage.SetValue(IVIPresentUnlocked, m_iviUnlocked);
		}

		public void LoadProfile()
		{
				DateTime now = DateTime.UtcNow;
				// A missing key yields now, which is not earlier than now, so the first IVI spawn
				// is due at once. A stored time already in the past is replaced with now plus a
				// random first-spawn delay in whole seconds.
				DateTime ivaPresentTime = (DateTime)KeyValueStorage.GetValue(IVIPresentSpawnTime, now);
				if (ivaPresentTime < now)
				{
						ivaPresentTime = now + new TimeSpan(0, 0, (int)UnityEngine.Random.Range(m_spawningDatabase.IviPresentFirstSpawnTimeMin, m_spawningDatabase.IviPresentFirstSpawnTimeMax));
				}
				m_nextIviSpawnTime = ivaPresentTime;
				m_iviUnlocked = (bool)KeyValueStorage.GetValue(IVIPresentUnlocked, m_iviUnlocked);
				// The basic threshold is not stored; each load draws a fresh first threshold.
				m_nextBasicSpawnDelta = UnityEngine.Random.Range(m_spawningDatabase.BasicPresentFirstSpawnTimeMin, m_spawningDatabase.BasicPresentFirstSpawnTimeMax);
		}

		public void PostLoadProfile()
		{
				// Listens for area updates only while IVI is still locked.
				if (!m_iviUnlocked)
				{
						ManagerCollection.Get<GameAreaManager> ().OnGameAreaUpdated += AreaUnlock;
				}
		}
		#endregion

		public void UpdateDelta (double deltaTime)
		{
				// Time does not count toward a basic spawn while the basic area is unavailable.
				if(m_areaState.IsAvailable)
						m_basicSpawnDelta += deltaTime;
		}

		public bool CreateIVIPresents (List<BasePresent> listToFill) 
		{
				// If IVI presents are already out, their lifetimes are refreshed and no new ones
				// are made; false means nothing was spawned and the schedule is unchanged.
				if (listToFill.Count > 0)
				{
						for (int i = 0; i < listToFill.Count; i++)
						{
								listToFill[i].ResetLifeTime ();
						}
						return false;
				}

				int unlockedDone = ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorGroupsUnlocked;
				// One lifetime is drawn and shared by every present in this batch.
				float lifeSpan = UnityEngine.Random.Range (m_spawningDatabase.IviPresentLifetimeMin, m_spawningDatabase.IviPresentLifetimeMax);

				// One IVI present is spawned per unlocked generator group index, skipping
				// environments under raid; the schedule advances even if every index is skipped.
				for (int i = 0 ; i < unlockedDone; i++)
				{
						if (ManagerCollection.Get<RaidManager> ().EnvironmentIsBeingRaided (i))
								continue;

						BasePresent present = SpawnPresent (PresentDefinition.Type.Ivi, i, true, lifeSpan);
						listToFill.Add (present);
				}

				ResetIVISpawnTime();

				return true;
		}

		private void ResetIVISpawnTime()
		{
				// The float draw is truncated to whole seconds, so 90.7 becomes a 90-second
				// TimeSpan.
				int timeAdd = (int)UnityEngine.Random.Range (m_spawningDatabase.IviPresentSpawnTimeMin, m_spawningDatabase.IviPresentSpawnTimeMax);
				m_nextIviSpawnTime = DateTime.UtcNow + new TimeSpan(0, 0, timeAdd);
				SaveProfile();
		}

		public BasePresent CreateBasicPresent (int environment)
		{
				BasePresent present = SpawnPresent (PresentDefinition.Type.Basic, environment, true);
				m_basicSpawnDelta = 0;
				// Together with the reset above, this means the next basic spawn needs a fresh
				// interval of available time.
				m_nextBasicSpawnDelta = UnityEngine.Random.Range (m_spawningDatabase.BasicPresentSpawnTimeMin, m_spawningDatabase.BasicPresentSpawnTimeMax);
				return present;
		}

		public void InitializeNewPresent (BasePresent present, PresentDefinition.Type presentType)
		{

				if (presentType == PresentDefinition.Type.Basic)
				{
						// With the default slot of -1 and no exclusion, only definitions whose
						// Slot is 0 or -1 qualify.
						PresentDefinition definition = RandomDefinition (presentType);
						present.Initialize (definition);
				}
				else if (presentType == PresentDefinition.Type.Ivi)
				{
						// Initialize is called once for each IVI definition in database order, so
						// the last matching entry is the last one applied.
						for (int i = 0; i < m_database.Count; i++)
						{
								if (m_database [i].PresentType == presentType)
								{
										present.Initialize (m_database [i]);
								}
						}
				}

		}

		/// <summary>
		/// Makes a weighted pick among definitions of the given type whose Slot is 0 or equals slot
		/// and whose IVI spell conditions pass. The exclude argument only rejects entries matched
		/// by slot. Returns null when nothing qualifies.
		/// </summary>
		public PresentDefinition RandomDefinition (PresentDefinition.Type presentType, int slot = -1, PresentDefinition exclude = null)
		{
				float totalRarity = 0;

				m_definitionList.Clear ();
				for (int i = 0; i < m_database.Count; i++)
				{
						if (m_database [i].PresentType == presentType)
						{
								if (m_database [i].Slot == 0 || (m_database [i].Slot == slot && m_database [i] != exclude))
								{
										if (MeetsSpellConditions (m_database [i].IVISpellID))
										{
												m_definitionList.Add (m_database [i]);
												totalRarity += m_database [i].SpawnWeight;
										}
								}
						}
				}

				float runningRoll = 0;
				// For example, weights 1 and 3 give a total of 4; a roll of 2.5 passes the first
				// running sum of 1 and returns the second entry when the sum reaches 4.
				float output = UnityEngine.Random.Range (0f, totalRarity);
				for (int i = 0; i < m_definitionList.Count; i++)
				{
						runningRoll += m_definitionList [i].SpawnWeight;
						if (output < runningRoll)
								return m_definitionList [i];
				}

				return null;
		}

		private bool MeetsSpellConditions(string iviSpellID)
		{
				//check if we need to validate this spell
				for (int i = 0; i < m_iviSpellData.Conditions.Count; i++)
				{
						// The first condition that matches this SpellID and has a recognised
						// condition decides the result; spells with no matching condition are
						// allowed.
						PresentFactoryIVIData.IVISpellCondition cond = m_iviSpellData.Conditions [i];
						if (cond.SpellID == iviSpellID)
						{
								switch (cond.SpellCondition)
								{
								case PresentFactoryIVIData.Condition.AuditRaidsUnlocked:
										return ManagerCollection.Get<GameAreaManager> ().GetArea (GameAreas.PvERaids).IsAvailable;
								case PresentFactoryIVIData.Condition.PVPUnlocked:
										return ManagerCollection.Get<GameAreaManager> ().GetArea (GameAreas.PvPRaids).IsAvailable;
								}
						}
				}

				//could not find a condition so spawn it by default
				return true;
		}

		public BasePresent SpawnPresent (PresentDefinition.Type presentType, int environment, bool startActive, float lifeSpan = -1f)
		{
				// Logs and returns null when no environment anchor exists or no generator group is
				// unlocked.
				var environmentPresent = EnvironmentManager.EnvironmentPresent;
				if (environmentPresent == null)
				{
						DKCLog.Error ("No Environment Present found");
						return null;
				}

				if (ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorGroupsUnlocked == 0)
				{
						DKCLog.Error ("No environments set!");
						return null;
				}

				BasePresent present = null;
				if (presentType == PresentDefinition.Type.Basic)
				{
						present = m_pool.Spawn (m_courierPresentTemplate, environmentPresent.PresentContainer, startActive);
						InitializeNewPresent (present, PresentDefinition.Type.Basic);

						// -1 marks a lifespan the caller did not give; basic presents then draw
						// one, while IVI presents keep whatever was passed.
						if (lifeSpan == -1)
						{
								lifeSpan = UnityEngine.Random.Range (m_spawningDatabase.BasicPresentLifetimeMin, m_spawningDatabase.BasicPresentLifetimeMax);
						}
				}
				else if (presentType == PresentDefinition.Type.Ivi)
				{
						present = m_pool.Spawn (m_iviCourierPresentTemplate, environmentPresent.PresentContainer, startActive);
						InitializeNewPresent (present, PresentDefinition.Type.Ivi);
				}
				else
				{
						DKCLog.Error ("PresentManager: Unknown present type to spawn " + presentType);
						return null;
				}

				// Gives an even chance of either side; ResetPresent receives the negation of
				// isLeft.
				bool isLeft = UnityEngine.Random.Range(0, 100) < 50;

				if (isLeft)
				{
						present.transform.position = environmentPresent.LeftSpawnLocation.position;
				}
				else
				{
						present.transform.position = environmentPresent.RightSpawnLocation.position;
				}

				// The +1 widens the float range; with the default Y bounds of -50 and -45, the
				// offset falls between -50 and -44.
				float yOffset = UnityEngine.Random.Range(m_MinimumYOffset, m_MaximumYOffset + 1f);
				float zOffset = UnityEngine.Random.Range(m_MinimumZOffset, m_MaximumZOffset + 1f);
				present.transform.position += new Vector3(0f, yOffset, zOffset);

				present.ResetPresent (lifeSpan, environment, !isLeft);

				return present;
		}

		public void DestroyPresent (BasePresent present)
		{
				m_pool.Despawn (present);
		}

		public void OnIVIWatched()
		{
				// After a video is watched, the next IVI spawn is set a fixed delay from now,
				// truncated to whole seconds, and saved.
				m_nextIviSpawnTime = DateTime.UtcNow + new TimeSpan(0, 0, (int)m_spawningDatabase.IviPresentPostWatchSpawnDelay);
				SaveProfile();
		}
}
