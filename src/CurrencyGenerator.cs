// The callers name it Clicker.Core.CurrencyGenerator; a few global files use it without the using.
global using CurrencyGenerator = Clicker.Core.CurrencyGenerator;

using System;

namespace Clicker.Core
{
    /// <summary>
    /// A room: how many units of it are owned, the level that count has reached, and the gold it produces each cycle.
    /// </summary>
    public class CurrencyGenerator
    {
        private const int k_maxMultibuy = 1000000;

        private CurrencyGeneratorManager m_manager;
        private CurrencyGeneratorGroup m_list;
        private CurrencyGeneratorDefinition m_definition;
        private int m_index;
        private int m_count = 0;
        private double m_accumulatedTime = 0.0;
        private bool m_isActive = true;
        private CurrencyGeneratorLevelDefinition m_currentLevel;
        private MultiplierCollection m_valueMultipliers;
        private MultiplierCollection m_speedMultipliers;

        public event Action<int, int> OnCountChanged;
        public event Action<CurrencyGeneratorLevelDefinition, CurrencyGeneratorLevelDefinition> OnLevelChanged;

        internal CurrencyGenerator(CurrencyGeneratorManager manager, CurrencyGeneratorGroup list, CurrencyGeneratorDefinition definition, int index)
        {
            m_manager = manager;
            m_list = list;
            m_definition = definition;
            m_index = index;
            m_currentLevel = manager.GetLevelForCount(0);
            m_valueMultipliers = new MultiplierCollection(manager.NotifyMultipliersChanged);
            m_speedMultipliers = new MultiplierCollection(manager.NotifyMultipliersChanged);
        }

        public int Index { get { return m_index; } }

        /// <summary>The location the room belongs to.</summary>
        public CurrencyGeneratorGroup List { get { return m_list; } }

        public int Count { get { return m_count; } }

        public bool IsPurchased { get { return m_count > 0; } }

        /// <summary>Whether the room produces; a raid stops the rooms its raiders have reached.</summary>
        public bool IsActive
        {
            get { return m_isActive; }
            set { m_isActive = value; }
        }

        public CurrencyGeneratorLevelDefinition CurrentLevel { get { return m_currentLevel; } }

        public MultiplierCollection ValueMultipliers { get { return m_valueMultipliers; } }

        public MultiplierCollection SpeedMultipliers { get { return m_speedMultipliers; } }

        /// <summary>Seconds into the current production cycle.</summary>
        public double AccumulatedTime { get { return m_accumulatedTime; } }

        /// <summary>Seconds per production cycle now, with every online multiplier.</summary>
        public double CurrentInterval
        {
            get { return CalculateInterval(MultiplierTypes.AllOnline, DKCTime.UtcNowTimestamp); }
        }

        public double ElapsedIntervalPercentage
        {
            get
            {
                double interval = CurrentInterval;
                return interval > 0.0 ? Math.Min(1.0, m_accumulatedTime / interval) : 1.0;
            }
        }

        /// <summary>Gold one production cycle gives now, with the multipliers the filter takes in.</summary>
        public double CalculateMultipliedOutput(MultiplierTypes filter)
        {
            return CalculateOutput(filter, DKCTime.UtcNowTimestamp);
        }

        public double CalculateMultipliedOutputPerSecond(MultiplierTypes filter)
        {
            return CalculateOutputPerSecond(filter, DKCTime.UtcNowTimestamp);
        }

        /// <summary>Gold per second from the room's count and level alone.</summary>
        internal double UnmultipliedOutputPerSecond
        {
            get
            {
                if (!IsPurchased || m_definition.BaseInterval <= 0.0)
                {
                    return 0.0;
                }
                return m_definition.BaseOutput * m_count * LevelValue / (m_definition.BaseInterval / LevelSpeed);
            }
        }

        /// <summary>Gold the next count units cost.</summary>
        public double GetPrice(int count)
        {
            if (count <= 0)
            {
                return 0.0;
            }

            double growth = m_definition.PriceGrowth;
            double first = m_definition.BasePrice * Math.Pow(growth, m_count);
            if (Math.Abs(growth - 1.0) < 1e-9)
            {
                return first * count;
            }
            return first * (Math.Pow(growth, count) - 1.0) / (growth - 1.0);
        }

        /// <summary>How many units the gold in the wallet buys now (with their price); the price of one when none.</summary>
        public int GetMaxAfford(out double price)
        {
            int count = 0;
            if (IsUnlockable)
            {
                double gold = m_manager.SoftWallet.Value;
                double growth = m_definition.PriceGrowth;
                double first = m_definition.BasePrice * Math.Pow(growth, m_count);
                if (first > 0.0 && gold >= first)
                {
                    double estimate = Math.Abs(growth - 1.0) < 1e-9
                        ? gold / first
                        : Math.Log(gold * (growth - 1.0) / first + 1.0) / Math.Log(growth);
                    count = (int)Math.Min(Math.Floor(estimate), k_maxMultibuy);
                    while (count > 0 && GetPrice(count) > gold)
                    {
                        count--;
                    }
                    while (count < k_maxMultibuy && GetPrice(count + 1) <= gold)
                    {
                        count++;
                    }
                }
            }

            price = GetPrice(Math.Max(count, 1));
            return count;
        }

        /// <summary>Whether count more units can be bought now: the location is owned, the room before is, and the gold is there.</summary>
        public bool CanPurchase(int count)
        {
            return count > 0 && IsUnlockable && m_manager.SoftWallet.CanAfford(GetPrice(count));
        }

        /// <summary>Buys as many units as the multi-buy setting asks (the most affordable on Max); nothing if the gold isn't there.</summary>
        public void Multibuy()
        {
            int count = 1;
            if (EnvironmentManager.Instance != null)
            {
                if (EnvironmentManager.Context.MultiBuyStage == EnvironmentContext.MultiBuyStages.Max)
                {
                    double price;
                    count = GetMaxAfford(out price);
                }
                else
                {
                    count = EnvironmentManager.Context.MultiBuyValue;
                }
            }

            m_manager.Purchase(this, count);
        }

        private bool IsUnlockable
        {
            get
            {
                return m_list.IsPurchased && (m_index == 0 || m_list.GetGenerator(m_index - 1).IsPurchased);
            }
        }

        private double LevelValue { get { return m_currentLevel != null ? m_currentLevel.ValueMultiplier : 1.0; } }

        private double LevelSpeed { get { return m_currentLevel != null ? m_currentLevel.SpeedMultiplier : 1.0; } }

        internal double CalculateOutput(MultiplierTypes filter, double time)
        {
            double multiplier = LevelValue
                * m_manager.ValueMultipliers.GetMultiplier(time, filter)
                * m_list.ValueMultipliers.GetMultiplier(time, filter)
                * m_valueMultipliers.GetMultiplier(time, filter);
            if ((filter & MultiplierTypes.Trophy) != 0)
            {
                multiplier *= m_list.GetTrophyMultiplier();
            }
            return m_definition.BaseOutput * m_count * multiplier;
        }

        internal double CalculateInterval(MultiplierTypes filter, double time)
        {
            double speed = LevelSpeed
                * m_manager.SpeedMultipliers.GetMultiplier(time, filter)
                * m_list.SpeedMultipliers.GetMultiplier(time, filter)
                * m_speedMultipliers.GetMultiplier(time, filter);
            return speed > 0.0 ? m_definition.BaseInterval / speed : m_definition.BaseInterval;
        }

        internal double CalculateOutputPerSecond(MultiplierTypes filter, double time)
        {
            if (!IsPurchased)
            {
                return 0.0;
            }
            double interval = CalculateInterval(filter, time);
            return interval > 0.0 ? CalculateOutput(filter, time) / interval : 0.0;
        }

        /// <summary>Runs the production cycle for the time and gives back the gold of the cycles that completed.</summary>
        internal double Produce(double deltaTime)
        {
            if (!IsPurchased || !m_isActive)
            {
                return 0.0;
            }

            double now = DKCTime.UtcNowTimestamp;
            double interval = CalculateInterval(MultiplierTypes.AllOnline, now);
            m_accumulatedTime += deltaTime;
            if (interval <= 0.0 || m_accumulatedTime < interval)
            {
                return 0.0;
            }

            double cycles = Math.Floor(m_accumulatedTime / interval);
            m_accumulatedTime -= cycles * interval;
            return cycles * CalculateOutput(MultiplierTypes.AllOnline, now);
        }

        /// <summary>Sets the count (and the level it reaches), telling the listeners what changed.</summary>
        internal void SetCount(int count)
        {
            int oldCount = m_count;
            CurrencyGeneratorLevelDefinition oldLevel = m_currentLevel;

            m_count = Math.Max(0, count);
            m_currentLevel = m_manager.GetLevelForCount(m_count);
            if (m_count == 0)
            {
                m_accumulatedTime = 0.0;
            }

            if (oldCount != m_count && OnCountChanged != null)
            {
                OnCountChanged(oldCount, m_count);
            }
            if (oldLevel != m_currentLevel && OnLevelChanged != null)
            {
                OnLevelChanged(oldLevel, m_currentLevel);
            }
        }

        internal void SetAccumulatedTime(double accumulatedTime)
        {
            m_accumulatedTime = Math.Max(0.0, accumulatedTime);
        }
    }
}
