using System;
using System.Globalization;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// A double kept in memory masked with a random key, so a memory scanner can't find the plain number.
    /// </summary>
    public sealed class ObfuscatedDouble
    {
        private static readonly Random s_random = new Random();

        private readonly long m_mask;
        private readonly long m_masked;

        private ObfuscatedDouble(double value)
        {
            lock (s_random)
            {
                m_mask = s_random.NextInt64(long.MinValue, long.MaxValue);
            }
            m_masked = BitConverter.DoubleToInt64Bits(value) ^ m_mask;
        }

        public static explicit operator ObfuscatedDouble(double value)
        {
            return new ObfuscatedDouble(value);
        }

        public static explicit operator double(ObfuscatedDouble value)
        {
            return value == null ? 0.0 : BitConverter.Int64BitsToDouble(value.m_masked ^ value.m_mask);
        }

        public override string ToString()
        {
            return ((double)this).ToString(CultureInfo.InvariantCulture);
        }
    }
}
