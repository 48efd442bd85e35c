using System;
using System.Globalization;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// One stored value: a bool, int, long, float, double, string, DateTime or TimeSpan (or null), or a
    /// DictionaryValue / ListValue. Converts to and from those types implicitly and keeps its type when saved.
    /// </summary>
    public class Value
    {
        private readonly object m_object;

        protected Value()
        {
        }

        private Value(object raw)
        {
            m_object = raw;
        }

        /// <summary>The plain value held (null for a container).</summary>
        internal object Raw
        {
            get
            {
                return m_object;
            }
        }

        internal virtual bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public static implicit operator Value(bool value)
        {
            return new Value(value);
        }

        public static implicit operator Value(int value)
        {
            return new Value(value);
        }

        public static implicit operator Value(long value)
        {
            return new Value(value);
        }

        public static implicit operator Value(float value)
        {
            return new Value(value);
        }

        public static implicit operator Value(double value)
        {
            return new Value(value);
        }

        public static implicit operator Value(string value)
        {
            return new Value(value);
        }

        public static implicit operator Value(DateTime value)
        {
            return new Value(value);
        }

        public static implicit operator Value(TimeSpan value)
        {
            return new Value(value);
        }

        public static implicit operator bool(Value value)
        {
            return ConvertOrDefault<bool>(value);
        }

        public static implicit operator int(Value value)
        {
            return ConvertOrDefault<int>(value);
        }

        public static implicit operator long(Value value)
        {
            return ConvertOrDefault<long>(value);
        }

        public static implicit operator float(Value value)
        {
            return ConvertOrDefault<float>(value);
        }

        public static implicit operator double(Value value)
        {
            return ConvertOrDefault<double>(value);
        }

        public static implicit operator string(Value value)
        {
            return ConvertOrDefault<string>(value);
        }

        public static implicit operator DateTime(Value value)
        {
            return ConvertOrDefault<DateTime>(value);
        }

        public static implicit operator TimeSpan(Value value)
        {
            return ConvertOrDefault<TimeSpan>(value);
        }

        public static bool operator ==(Value left, Value right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Value left, Value right)
        {
            return !(left == right);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return ConvertTo<bool>();
        }

        public override bool Equals(object obj)
        {
            Value other = obj as Value;
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (IsContainer || other.IsContainer)
            {
                return ReferenceEquals(this, other);
            }
            return Equals(m_object, other.m_object);
        }

        public override int GetHashCode()
        {
            if (IsContainer)
            {
                return base.GetHashCode();
            }
            return m_object == null ? 0 : m_object.GetHashCode();
        }

        public override string ToString()
        {
            if (m_object is DateTime date)
            {
                return date.ToString("o", CultureInfo.InvariantCulture);
            }
            return m_object == null ? string.Empty : Convert.ToString(m_object, CultureInfo.InvariantCulture);
        }

        /// <summary>Wraps any supported object (a Value is kept as it is; other numbers are widened).</summary>
        internal static Value From(object value)
        {
            if (value is Value stored)
            {
                return stored;
            }
            if (value == null || value is bool || value is int || value is long || value is float || value is double
                || value is string || value is DateTime || value is TimeSpan)
            {
                return new Value(value);
            }
            if (value is Enum)
            {
                long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                return number >= int.MinValue && number <= int.MaxValue ? new Value((int)number) : new Value(number);
            }
            if (value is byte || value is sbyte || value is short || value is ushort || value is char)
            {
                return new Value(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            if (value is uint)
            {
                return new Value(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (value is ulong || value is decimal)
            {
                return new Value(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return new Value(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        internal static Value FromRaw(object raw)
        {
            return new Value(raw);
        }

        /// <summary>Reads the value as T; throws an InvalidCastException when it can't be read so.</summary>
        internal T ConvertTo<T>()
        {
            T result;
            if (!TryConvert(out result))
            {
                string held = IsContainer ? GetType().Name : (m_object == null ? "null" : m_object.GetType().Name + " " + ToString());
                throw new InvalidCastException("A stored " + held + " can't be read as " + typeof(T).Name + ".");
            }
            return result;
        }

        internal bool TryConvert<T>(out T result)
        {
            object converted;
            if (TryConvert(typeof(T), out converted))
            {
                result = (T)converted;
                return true;
            }
            result = default(T);
            return false;
        }

        private bool TryConvert(Type type, out object result)
        {
            result = null;
            if (type.IsInstanceOfType(this))
            {
                result = this;
                return true;
            }
            if (IsContainer)
            {
                return false;
            }
            if (m_object == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            if (type.IsInstanceOfType(m_object))
            {
                result = m_object;
                return true;
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            string text = m_object as string;
            try
            {
                if (target == typeof(string))
                {
                    result = ToString();
                }
                else if (target.IsEnum)
                {
                    result = text != null ? Enum.Parse(target, text, true) : Enum.ToObject(target, Convert.ToInt64(m_object, CultureInfo.InvariantCulture));
                }
                else if (target == typeof(DateTime))
                {
                    if (text == null)
                    {
                        return false;
                    }
                    result = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                else if (target == typeof(TimeSpan))
                {
                    if (text == null)
                    {
                        return false;
                    }
                    result = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (m_object is DateTime || m_object is TimeSpan || !typeof(IConvertible).IsAssignableFrom(target))
                {
                    return false;
                }
                else
                {
                    result = Convert.ChangeType(m_object, target, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                result = null;
                return false;
            }
        }

        private static T ConvertOrDefault<T>(Value value)
        {
            return ReferenceEquals(value, null) ? default(T) : value.ConvertTo<T>();
        }
    }
}
