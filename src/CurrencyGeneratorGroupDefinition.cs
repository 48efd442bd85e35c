using System;
using System.Collections.Generic;
using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// A location: the gold it costs to unlock and its rooms, in order.
    /// </summary>
    [Serializable]
    public class CurrencyGeneratorGroupDefinition : DatabaseDefinition
    {
        [SerializeField]
        private string m_locationId = null;
        [SerializeField]
        private double m_basePrice = 0.0;
        [SerializeField]
        private List<CurrencyGeneratorDefinition> m_generators = new List<CurrencyGeneratorDefinition>();

        public override string ID { get { return m_locationId; } }

        /// <summary>Gold to unlock the location.</summary>
        public double BasePrice { get { return m_basePrice; } }

        public List<CurrencyGeneratorDefinition> Generators { get { return m_generators; } }
    }
}
