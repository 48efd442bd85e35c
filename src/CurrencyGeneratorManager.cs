using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;

namespace Clicker.Core
{
    /// <summary>
    /// The idle economy: every location and room, their purchases, the gold they produce while playing and while
    /// away, and the global multipliers. Rooms and locations are saved with the profile.
    /// </summary>
    public class CurrencyGeneratorManager : SingletonInstance<CurrencyGeneratorManager>, IInitialised, IDataLoadable, IProfileDelegate, IUpdatable
    {
        private const string k_profileKey = "cgm";

        private List<CurrencyGeneratorGroup> m_groups = new List<CurrencyGeneratorGroup>();
        private List<CurrencyGeneratorLevelDefinition> m_levels = new List<CurrencyGeneratorLevelDefinition>();
        private LocationRarityDatabase m_locationRarities = null;
        private MultiplierCollection m_valueMultipliers = null;
        private MultiplierCollection m_speedMultipliers = null;
        private double m_lastAddTimeGain = 0.0;

        public event Action<CurrencyGenerator, int> OnGeneratorPurchased;
        public event Action<int> OnGeneratorGroupPurchased;
        public event Action<CurrencyGenerator, CurrencyGeneratorRarity, CurrencyGeneratorRarity> OnRoomRarityChanged;
        public event Action OnMultipliersChanged;

        #region Properties

        /// <summary>Multipliers on the gold output of every room.</summary>
        public MultiplierCollection ValueMultipliers { get { return m_valueMultipliers; } }

        /// <summary>Multipliers on the production speed of every room.</summary>
        public MultiplierCollection SpeedMultipliers { get { return m_speedMultipliers; } }

        /// <summary>The gold the last away time (AddTime) produced.</summary>
        public double LastAddTimeGain { get { return m_lastAddTimeGain; } }

        public int MaxGeneratorGroups { get { return m_groups.Count; } }

        public int MaxGeneratorsPerGroup
        {
            get
            {
                int max = 0;
                for (int i = 0; i < m_groups.Count; i++)
                {
                    max = Math.Max(max, m_groups[i].Generators.Count);
                }
                return max;
            }
        }

        /// <summary>Rooms owned over all locations.</summary>
        public int GeneratorsUnlocked
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_groups.Count; i++)
                {
                    count += m_groups[i].CountUnlockedGenerators();
                }
                return count;
            }
        }

        /// <summary>Locations unlocked.</summary>
        public int GeneratorGroupsUnlocked
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_groups.Count; i++)
                {
                    if (m_groups[i].IsPurchased)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>Room units bought over all rooms.</summary>
        public int TotalUpgrades
        {
            get
            {
                int total = 0;
                ForEachGenerator(generator => total += generator.Count);
                return total;
            }
        }

        internal Wallet SoftWallet
        {
            get { return SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency); }
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();
            m_valueMultipliers = new MultiplierCollection(NotifyMultipliersChanged);
            m_speedMultipliers = new MultiplierCollection(NotifyMultipliersChanged);
        }

        #region Lookups

        public CurrencyGeneratorGroup GetCurrencyGeneratorGroup(int index)
        {
            return index >= 0 && index < m_groups.Count ? m_groups[index] : null;
        }

        public CurrencyGenerator GetGenerator(int environmentIndex, int roomIndex)
        {
            CurrencyGeneratorGroup group = GetCurrencyGeneratorGroup(environmentIndex);
            return group != null ? group.GetGenerator(roomIndex) : null;
        }

        public bool IsGeneratorOwned(int environmentIndex, int roomIndex)
        {
            CurrencyGenerator generator = GetGenerator(environmentIndex, roomIndex);
            return generator != null && generator.List.IsPurchased && generator.IsPurchased;
        }

        /// <summary>The level a room with that count has reached.</summary>
        internal CurrencyGeneratorLevelDefinition GetLevelForCount(int count)
        {
            CurrencyGeneratorLevelDefinition result = m_levels.Count > 0 ? m_levels[0] : null;
            for (int i = 1; i < m_levels.Count; i++)
            {
                if (m_levels[i].Count <= count)
                {
                    result = m_levels[i];
                }
            }
            return result;
        }

        /// <summary>The output multiplier of a location whose lowest room rarity is the given one (its trophy).</summary>
        internal double GetTrophyMultiplier(CurrencyGeneratorRarity rarity)
        {
            if (m_locationRarities != null)
            {
                for (int i = 0; i < m_locationRarities.Count; i++)
                {
                    LocationRarityDefinition definition = m_locationRarities[i];
                    if ((int)definition.Rarity == (int)rarity)
                    {
                        return definition.Multiplier;
                    }
                }
            }
            return 1.0;
        }

        /// <summary>The sum of the levels of the owned rooms.</summary>
        public int CalculateTotalRoomLevel()
        {
            int total = 0;
            ForEachGenerator(generator =>
            {
                if (generator.IsPurchased && generator.CurrentLevel != null)
                {
                    total += generator.CurrentLevel.Level;
                }
            });
            return total;
        }

        #endregion

        #region Output

        public double CalculateTotalMultipliedOutputPerSecond(MultiplierTypes filter)
        {
            return CalculateTotalOutputPerSecond(filter, DKCTime.UtcNowTimestamp);
        }

        /// <summary>Gold per second of the owned rooms from their counts and levels alone.</summary>
        public double TotalUnmultipliedOutputPerSecond()
        {
            double total = 0.0;
            ForEachGenerator(generator => total += generator.UnmultipliedOutputPerSecond);
            return total;
        }

        /// <summary>
        /// The gold every owned room produces over the seconds from the timestamp on, with the multipliers the filter
        /// takes in, following each multiplier as it starts and stops.
        /// </summary>
        public double CalculateOutputOverTime(double seconds, double startTimestamp, MultiplierTypes filter)
        {
            if (seconds <= 0.0)
            {
                return 0.0;
            }

            double endTimestamp = startTimestamp + seconds;
            List<double> times = new List<double> { startTimestamp, endTimestamp };
            ForEachCollection(collection => collection.AddChangeTimes(startTimestamp, endTimestamp, times));
            times.Sort();

            double total = 0.0;
            for (int i = 0; i < times.Count - 1; i++)
            {
                double length = times[i + 1] - times[i];
                if (length > 0.0)
                {
                    total += CalculateTotalOutputPerSecond(filter, times[i] + length * 0.5) * length;
                }
            }
            return total;
        }

        private double CalculateTotalOutputPerSecond(MultiplierTypes filter, double time)
        {
            double total = 0.0;
            ForEachGenerator(generator => total += generator.CalculateOutputPerSecond(filter, time));
            return total;
        }

        #endregion

        #region Multipliers

        public void RemoveMultipler(CurrencyGeneratorMultiplier multiplier)
        {
            ForEachCollection(collection => collection.Remove(multiplier));
        }

        public void ClearFinishedMultipliers(MultiplierTypes types)
        {
            double now = DKCTime.UtcNowTimestamp;
            ForEachCollection(collection => collection.ClearFinished(types, now));
        }

        internal void NotifyMultipliersChanged()
        {
            if (OnMultipliersChanged != null)
            {
                OnMultipliersChanged();
            }
        }

        #endregion

        #region Purchases

        /// <summary>Buys count units of the room; false (and nothing changes) if it can't be bought.</summary>
        internal bool Purchase(CurrencyGenerator generator, int count)
        {
            if (generator == null || !generator.CanPurchase(count))
            {
                return false;
            }

            Wallet wallet = SoftWallet;
            if (!wallet.Spend(generator.GetPrice(count), default(EconomyTracking.Context)))
            {
                return false;
            }

            CurrencyGeneratorRarity oldRarity = generator.CurrentLevel != null ? generator.CurrentLevel.Rarity : CurrencyGeneratorRarity.Bronze;
            generator.SetCount(generator.Count + count);
            CurrencyGeneratorRarity newRarity = generator.CurrentLevel != null ? generator.CurrentLevel.Rarity : CurrencyGeneratorRarity.Bronze;

            QueueSave(wallet);

            if (OnGeneratorPurchased != null)
            {
                OnGeneratorPurchased(generator, count);
            }
            if (newRarity != oldRarity && OnRoomRarityChanged != null)
            {
                OnRoomRarityChanged(generator, oldRarity, newRarity);
            }
            return true;
        }

        /// <summary>Unlocks the location for its price; false (and nothing changes) if it can't be afforded.</summary>
        internal bool PurchaseGroup(CurrencyGeneratorGroup group)
        {
            if (group == null || !group.CanAfford())
            {
                return false;
            }

            Wallet wallet = SoftWallet;
            if (!wallet.Spend(group.Definition.BasePrice, default(EconomyTracking.Context)))
            {
                return false;
            }

            group.SetPurchased(true);
            QueueSave(wallet);
            // The location unlocked: the tracking providers pass it on once (an environment unlock)
            Tracking.TrackProgress(Tracking.ProgressionType.Environments, group.Definition.ID, group.Index);

            if (OnGeneratorGroupPurchased != null)
            {
                OnGeneratorGroupPurchased(group.Index);
            }
            return true;
        }

        /// <summary>Prestige: every room back to none, every location but the first locked again.</summary>
        public void OnPrestige()
        {
            for (int i = 0; i < m_groups.Count; i++)
            {
                m_groups[i].SetPurchased(i == 0);
            }
            ForEachGenerator(generator =>
            {
                generator.SetCount(0);
                generator.IsActive = true;
            });
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }

        /// <summary>The room counts of every location, for the game server.</summary>
        public void SaveUserState(out int[][] roomLevels)
        {
            roomLevels = new int[m_groups.Count][];
            for (int i = 0; i < m_groups.Count; i++)
            {
                List<CurrencyGenerator> generators = m_groups[i].Generators;
                roomLevels[i] = new int[generators.Count];
                for (int j = 0; j < generators.Count; j++)
                {
                    roomLevels[i][j] = generators[j].Count;
                }
            }
        }

        private void QueueSave(Wallet wallet)
        {
            Profile profile = SingletonInstance<Profile>.Instance;
            if (profile != null)
            {
                profile.QueueSave(this);
                profile.QueueSave(wallet);
            }
        }

        #endregion

        #region IInitialised

        public void Initialise()
        {
            m_lastAddTimeGain = 0.0;
        }

        public void Shutdown()
        {
            // The room views are gone by now: clearing tells no one
            OnMultipliersChanged = null;
            ForEachCollection(collection => collection.Clear());
        }

        #endregion

        #region IDataLoadable

        public void LoadData(IDataLoader loader)
        {
            CurrencyGeneratorGroupDatabase groupDatabase = loader.Load<CurrencyGeneratorGroupDatabase>(CurrencyGeneratorGroupDatabase.ResourcesDataFile);
            CurrencyGeneratorLevelDatabase levelDatabase = loader.Load<CurrencyGeneratorLevelDatabase>(CurrencyGeneratorLevelDatabase.ResourcesDataFile);
            loader.Load(LocationRarityDatabase.ResourcesDataFile, ref m_locationRarities);
            if (groupDatabase == null || levelDatabase == null)
            {
                DKCLog.Error("CurrencyGeneratorManager: the location or room level data is missing");
                return;
            }

            m_levels.Clear();
            for (int i = 0; i < levelDatabase.Count; i++)
            {
                m_levels.Add(levelDatabase[i]);
            }
            m_levels.Sort((a, b) => a.Count.CompareTo(b.Count));

            // Keep what is owned if the data is loaded again.
            List<CurrencyGeneratorGroup> oldGroups = m_groups;
            m_groups = new List<CurrencyGeneratorGroup>();
            for (int i = 0; i < groupDatabase.Count; i++)
            {
                CurrencyGeneratorGroup group = new CurrencyGeneratorGroup(this, groupDatabase[i], i);
                CurrencyGeneratorGroup oldGroup = i < oldGroups.Count ? oldGroups[i] : null;
                group.SetPurchased(oldGroup != null ? oldGroup.IsPurchased : i == 0);
                for (int j = 0; oldGroup != null && j < group.Generators.Count; j++)
                {
                    CurrencyGenerator oldGenerator = oldGroup.GetGenerator(j);
                    if (oldGenerator != null)
                    {
                        group.Generators[j].SetCount(oldGenerator.Count);
                        group.Generators[j].SetAccumulatedTime(oldGenerator.AccumulatedTime);
                    }
                }
                m_groups.Add(group);
            }
        }

        #endregion

        #region IProfileDelegate

        public string Id { get { return GetType().Name; } }

        public void SaveProfile()
        {
            DictionaryValue data = KeyValueStorage.GrabDictionary(k_profileKey);
            data.BulkClear();
            for (int i = 0; i < m_groups.Count; i++)
            {
                CurrencyGeneratorGroup group = m_groups[i];
                data.BulkSet(GroupKey(i), group.IsPurchased);
                for (int j = 0; j < group.Generators.Count; j++)
                {
                    data.BulkSet(RoomKey(i, j), group.Generators[j].Count);
                    data.BulkSet(RoomKey(i, j) + "t", group.Generators[j].AccumulatedTime);
                }
            }
            data.FinishBulk();
        }

        public void LoadProfile()
        {
            DictionaryValue data;
            KeyValueStorage.TryGetKeyValue(k_profileKey, out data);
            for (int i = 0; i < m_groups.Count; i++)
            {
                CurrencyGeneratorGroup group = m_groups[i];
                group.SetPurchased(data.SafeGet(GroupKey(i), i == 0));
                for (int j = 0; j < group.Generators.Count; j++)
                {
                    CurrencyGenerator generator = group.Generators[j];
                    generator.SetCount(data.SafeGet(RoomKey(i, j), 0));
                    generator.SetAccumulatedTime(data.SafeGet(RoomKey(i, j) + "t", 0.0));
                    generator.IsActive = true;
                }
            }
        }

        public void PostLoadProfile()
        {
            NotifyMultipliersChanged();
        }

        private static string GroupKey(int groupIndex)
        {
            return "g" + groupIndex;
        }

        private static string RoomKey(int groupIndex, int roomIndex)
        {
            return "g" + groupIndex + "r" + roomIndex;
        }

        #endregion

        #region IUpdatable

        public void UpdateTime(double deltaTime)
        {
            // Finished multipliers go, so the rooms' timers refresh when one ends.
            ClearFinishedMultipliers(~(MultiplierTypes)0);

            double gold = 0.0;
            ForEachGenerator(generator => gold += generator.Produce(deltaTime));
            if (gold > 0.0)
            {
                SoftWallet.Add(gold, default(EconomyTracking.Context));
            }
        }

        /// <summary>Time away from the game: the rooms produce what they would have, with the offline multipliers.</summary>
        public void AddTime(double deltaTime)
        {
            double now = DKCTime.UtcNowTimestamp;
            m_lastAddTimeGain = CalculateOutputOverTime(deltaTime, now - deltaTime, MultiplierTypes.AllOffline);
            if (m_lastAddTimeGain > 0.0)
            {
                SoftWallet.Add(m_lastAddTimeGain, default(EconomyTracking.Context));
            }
        }

        #endregion

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                QueueSaveOnExit();
            }
        }

        private void OnApplicationQuit()
        {
            QueueSaveOnExit();
        }

        /// <summary>The profile writes its save queue as the app goes away: have the rooms and the gold in it.</summary>
        private void QueueSaveOnExit()
        {
            Profile profile = SingletonInstance<Profile>.Instance;
            if (profile != null && profile.IsLoaded)
            {
                QueueSave(SoftWallet);
            }
        }

        private void ForEachGenerator(Action<CurrencyGenerator> action)
        {
            for (int i = 0; i < m_groups.Count; i++)
            {
                List<CurrencyGenerator> generators = m_groups[i].Generators;
                for (int j = 0; j < generators.Count; j++)
                {
                    action(generators[j]);
                }
            }
        }

        private void ForEachCollection(Action<MultiplierCollection> action)
        {
            if (m_valueMultipliers != null)
            {
                action(m_valueMultipliers);
                action(m_speedMultipliers);
            }
            for (int i = 0; i < m_groups.Count; i++)
            {
                action(m_groups[i].ValueMultipliers);
                action(m_groups[i].SpeedMultipliers);
            }
            ForEachGenerator(generator =>
            {
                action(generator.ValueMultipliers);
                action(generator.SpeedMultipliers);
            });
        }
    }
}
