using System;
using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// A room of a location: what its first unit costs, how the price grows per unit, and what a unit produces per cycle.
    /// </summary>
    [Serializable]
    public class CurrencyGeneratorDefinition : DatabaseDefinition
    {
        [SerializeField]
        private string m_roomId = null;
        [SerializeField]
        private double m_basePrice = 1.0;
        [SerializeField]
        private double m_priceGrowth = 1.07;
        [SerializeField]
        private double m_baseOutput = 1.0;
        [SerializeField]
        private double m_baseInterval = 1.0;

        public override string ID { get { return m_roomId; } }

        public double BasePrice { get { return m_basePrice; } }

        /// <summary>Each unit bought costs this many times the one before.</summary>
        public double PriceGrowth { get { return m_priceGrowth; } }

        /// <summary>Gold one unit produces per cycle.</summary>
        public double BaseOutput { get { return m_baseOutput; } }

        /// <summary>Seconds per production cycle before multipliers.</summary>
        public double BaseInterval { get { return m_baseInterval; } }
    }
}
