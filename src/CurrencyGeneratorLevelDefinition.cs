using System;
using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// A room level: reached at a room count, with its rarity, stars and the output multipliers it gives.
    /// </summary>
    [Serializable]
    public class CurrencyGeneratorLevelDefinition : DatabaseDefinition
    {
        [SerializeField]
        private string m_levelId = null;
        [SerializeField]
        private int m_level = 0;
        [SerializeField]
        private int m_count = 0;
        [SerializeField]
        private int m_nextCount = 0;
        [SerializeField]
        private CurrencyGeneratorRarity m_rarity = CurrencyGeneratorRarity.Bronze;
        [SerializeField]
        private int m_starCount = 0;
        [SerializeField]
        private double m_speedMultiplier = 1.0;
        [SerializeField]
        private double m_valueMultiplier = 1.0;

        public override string ID { get { return m_levelId; } }

        public int Level { get { return m_level; } }

        /// <summary>The room count at which this level is reached.</summary>
        public int Count { get { return m_count; } }

        /// <summary>The room count at which the next level is reached.</summary>
        public int NextCount { get { return m_nextCount; } }

        public CurrencyGeneratorRarity Rarity { get { return m_rarity; } }

        public int StarCount { get { return m_starCount; } }

        /// <summary>How many times faster than its base interval a room at this level produces.</summary>
        public double SpeedMultiplier { get { return m_speedMultiplier; } }

        /// <summary>How many times its base output a room at this level produces per unit.</summary>
        public double ValueMultiplier { get { return m_valueMultiplier; } }
    }
}
