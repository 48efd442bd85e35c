using System.Collections.Generic;

namespace Clicker.Core
{
    /// <summary>
    /// A location: its rooms, whether it has been unlocked, and the multipliers on all its rooms.
    /// </summary>
    public class CurrencyGeneratorGroup : IRaidEnvironment
    {
        private CurrencyGeneratorManager m_manager;
        private CurrencyGeneratorGroupDefinition m_definition;
        private int m_index;
        private bool m_isPurchased = false;
        private List<CurrencyGenerator> m_generators = new List<CurrencyGenerator>();
        private MultiplierCollection m_valueMultipliers;
        private MultiplierCollection m_speedMultipliers;

        internal CurrencyGeneratorGroup(CurrencyGeneratorManager manager, CurrencyGeneratorGroupDefinition definition, int index)
        {
            m_manager = manager;
            m_definition = definition;
            m_index = index;
            m_valueMultipliers = new MultiplierCollection(manager.NotifyMultipliersChanged);
            m_speedMultipliers = new MultiplierCollection(manager.NotifyMultipliersChanged);

            for (int i = 0; i < definition.Generators.Count; i++)
            {
                m_generators.Add(new CurrencyGenerator(manager, this, definition.Generators[i], i));
            }
        }

        public int Index { get { return m_index; } }

        public CurrencyGeneratorGroupDefinition Definition { get { return m_definition; } }

        public bool IsPurchased { get { return m_isPurchased; } }

        public List<CurrencyGenerator> Generators { get { return m_generators; } }

        public MultiplierCollection ValueMultipliers { get { return m_valueMultipliers; } }

        public MultiplierCollection SpeedMultipliers { get { return m_speedMultipliers; } }

        public CurrencyGenerator GetGenerator(int index)
        {
            return index >= 0 && index < m_generators.Count ? m_generators[index] : null;
        }

        /// <summary>How many rooms are owned (they are bought in order, so also the index of the first one not owned).</summary>
        public int CountUnlockedGenerators()
        {
            int count = 0;
            for (int i = 0; i < m_generators.Count; i++)
            {
                if (m_generators[i].IsPurchased)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>The lowest rarity among all the rooms: the location's trophy.</summary>
        public CurrencyGeneratorRarity LowestGeneratorRarity()
        {
            CurrencyGeneratorRarity lowest = CurrencyGeneratorRarity.Count;
            for (int i = 0; i < m_generators.Count; i++)
            {
                CurrencyGeneratorLevelDefinition level = m_generators[i].CurrentLevel;
                CurrencyGeneratorRarity rarity = level != null ? level.Rarity : CurrencyGeneratorRarity.Bronze;
                if (rarity < lowest)
                {
                    lowest = rarity;
                }
            }
            return lowest == CurrencyGeneratorRarity.Count ? CurrencyGeneratorRarity.Bronze : lowest;
        }

        /// <summary>The output multiplier the location's trophy gives all its rooms.</summary>
        public double GetTrophyMultiplier()
        {
            return m_manager.GetTrophyMultiplier(LowestGeneratorRarity());
        }

        /// <summary>Whether the location can be unlocked now: the one before is, and the gold is there.</summary>
        public bool CanAfford()
        {
            if (m_isPurchased)
            {
                return false;
            }

            CurrencyGeneratorGroup previous = m_manager.GetCurrencyGeneratorGroup(m_index - 1);
            return (previous == null || previous.IsPurchased) && m_manager.SoftWallet.CanAfford(m_definition.BasePrice);
        }

        /// <summary>Unlocks the location for its price; false (and nothing changes) if it can't be afforded.</summary>
        public bool Purchase()
        {
            return m_manager.PurchaseGroup(this);
        }

        internal void SetPurchased(bool purchased)
        {
            m_isPurchased = purchased;
        }

        #region IRaidEnvironment

        public bool FloorIsUnlocked(int roomIndex)
        {
            CurrencyGenerator generator = GetGenerator(roomIndex);
            return generator != null && generator.IsPurchased;
        }

        #endregion
    }
}
