/*
 * Extension helpers for arrays and List<T>: element-wise casting, null-aware search, random picks
 * and in-place Fisher–Yates shuffles driven by UnityEngine.Random, predicate-based search and
 * removal, and list-to-text formatting. It also defines struct enumerators that walk a List<T> and
 * stop only on items passing a predicate, plus Count and First helpers that drive them. GetRandom
 * and RemoveRandom return default(T) for null or empty input. Last throws on an empty collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class ArrayExtensions
{
	/// <summary>
	/// Each element is read through Array.GetValue and cast explicitly, so an element not
	/// convertible to T throws instead of being skipped.
	/// </summary>
	public static T[] Cast<T> (this System.Array values)
	{
		var arr = new T[values.Length];

		for (int i = 0; i < values.Length; ++i)
		{
			arr[i] = (T)values.GetValue(i);
		}

		return arr;
	}

	/// <summary>
	/// Non-null entries are compared with Equals. A null entry matches only a null search value and
	/// is otherwise skipped.
	/// </summary>
	public static bool Contains<T> (this T[] values, T element)
	{
		for (int i = 0; i < values.Length; ++i)
		{
			var ele = values[i];

			if (ele != null && ele.Equals(element))
			{
				return true;
			}
			else if (ele == null && element == null)
			{
				return true;
			}
			else if (ele == null)
			{
				continue;
			}
		}

		return false;
	}

	public static T GetRandom<T> (this T[] values)
	{
		if ((values == null) || (values.Length == 0))
		{
			return default(T);
		}

		// The int overload of Random.Range excludes its maximum, so index lies in 0..Length-1.
		var index = UnityEngine.Random.Range(0, values.Length);

		return values[index];
	}

	public static void Shuffle<T> (this T[] values)
	{
		Shuffle(values, 0, values.Length);
	}

	/// <summary>
	/// Fisher–Yates over [index, end): each slot swaps with a random slot at or after it, possibly
	/// itself. end is clamped to the array, e.g. Length 5, index 3, length 10 gives end 5, so only
	/// positions 3 and 4 are shuffled.
	/// </summary>
	public static void Shuffle<T> (this T[] values, int index, int length)
	{
		var end = Mathf.Min(values.Length, index + length);

		for (int i = index; i < end; ++i)
		{
			var temp = values[i];

			var swap = Random.Range(i, end);

			values[i] = values[swap];
			values[swap] = temp;
		}
	}

	public static void Set<T> (this T[] values, T value)
	{
		for (int i = 0; i < values.Length; ++i)
		{
			values[i] = value;
		}
	}

	public static T Last<T> (this T[] values)
	{
		return values[values.Length - 1];
	}

	/// <summary>
	/// Same in-place Fisher–Yates as the array version, over the whole list.
	/// </summary>
	public static void Shuffle<T> (this List<T> list)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			var temp = list[i];

			var swap = UnityEngine.Random.Range(i, list.Count);

			list[i] = list[swap];
			list[swap] = temp;
		}
	}

	/// <summary>
	/// List.Remove drops only the first equal occurrence, so an item listed twice in items removes
	/// two occurrences.
	/// </summary>
	public static void RemoveRange<T> (this List<T> list, List<T> items)
	{
		for (int i = 0; i < items.Count; ++i)
		{
			var item = items[i];

			list.Remove(item);
		}
	}

	/// <summary>
	/// Matches are gathered first and removed afterwards, so indices do not shift during the scan.
	/// The removed items are returned in list order.
	/// </summary>
	public static List<T> RemoveIf<T> (this List<T> list, System.Predicate<T> pred)
	{
		var removed = new List<T>();

		for (int i = 0; i < list.Count; ++i)
		{
			var item = list[i];

			if (pred(item))
			{
				removed.Add(item);
			}
		}

		RemoveRange(list, removed);

		return removed;
	}

	/// <summary>
	/// The match value is passed to pred on every call alongside each item. Returns -1 for a null
	/// list or when nothing matches.
	/// </summary>
	public static int IndexOf<T, T2>(this List<T> values, System.Func<T, T2, bool> pred, T2 match)
	{
		if (values == null)
		{
			return -1;
		}

		for (int i = 0; i < values.Count; ++i)
		{
			if (pred(values[i], match))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns default(T) when nothing matches, so a matching item that equals default(T) cannot be
	/// told apart from a miss.
	/// </summary>
	public static T Find<T, T2> (this List<T> values, System.Func<T, T2, bool> pred, T2 match)
	{
		int idx = IndexOf(values, pred, match);

		if (idx >= 0)
		{
			return values[idx];
		}

		return default(T);
	}

	public static T GetRandom<T> (this List<T> values)
	{
		if ((values == null) || (values.Count == 0))
		{
			return default(T);
		}

		var index = UnityEngine.Random.Range(0, values.Count);

		return values[index];
	}

	public static T RemoveRandom<T> (this List<T> values)
	{
		if ((values == null) || (values.Count == 0))
		{
			return default(T);
		}

		var index = UnityEngine.Random.Range(0, values.Count);

		var chosen = values[index];

		values.RemoveAt(index);

		return chosen;
	}

	/// <summary>
	/// An empty list yields default(T); a null list throws.
	/// </summary>
	public static T RemoveLast<T>(this List<T> values)
	{
		if (values.Count > 0)
		{
			var last = values[values.Count - 1];
			values.RemoveAt(values.Count - 1);
			return last;
		}

		return default(T);
	}

	public static T Last<T>(this List<T> values)
	{
		return values[values.Count - 1];
	}

	public static int CountIf<T>(this List<T> values, System.Predicate<T> pred)
	{
		int count = 0;

		for (int i = 0; i < values.Count; ++i)
		{
			if (pred(values[i]))
			{
				++count;
			}
		}

		return count;
	}

	/// <summary>
	/// For example, 1, 2 and 3 give "[1, 2, 3]", and a null list gives "null". Without toString, a
	/// null element throws on ToString.
	/// </summary>
	public static string Stringify<T>(this List<T> values, System.Func<T, string> toString = null)
	{
		if (values == null)
		{
			return "null";
		}

		var builder = new System.Text.StringBuilder("[");

		for (int i = 0; i < values.Count; ++i)
		{
			if (toString == null)
			{
				builder.Append(values[i].ToString());
			}
			else
			{
				builder.Append(toString(values[i]));
			}

			if ((i + 1) < values.Count)
			{
				builder.Append(", ");
			}
		}

		return builder.Append("]").ToString();
	}

	/// <summary>
	/// The struct is passed by value, so the caller's enumerator is not advanced. Counting starts
	/// from the copy's current position, giving the matches still ahead of it.
	/// </summary>
	public static int Count<T>(this PredicateEnumerator<T> enumerator)
	{
		int count = 0;
		while (enumerator.MoveNext())
		{
			++count;
		}

		return count;
	}

	public static int Count<T>(this PredicateArrayEnumerator<T> enumerator)
	{
		int count = 0;
		while (enumerator.MoveNext())
		{
			++count;
		}

		return count;
	}

	public static int Count<T, P1>(this PredicateEnumerator<T, P1> enumerator)
	{
		int count = 0;
		while (enumerator.MoveNext())
		{
			++count;
		}

		return count;
	}

	public static int Count<T, P1, P2>(this PredicateEnumerator<T, P1, P2> enumerator)
	{
		int count = 0;
		while (enumerator.MoveNext())
		{
			++count;
		}

		return count;
	}

	/// <summary>
	/// GetEnumerator builds a fresh enumerator at index 0, so this always returns the first match
	/// from the start of the list, unlike Count. Returns default(T) when nothing matches.
	/// </summary>
	public static T First<T>(this PredicateEnumerator<T> enumerator)
	{
		var enumerator2 = enumerator.GetEnumerator();
		if (enumerator2.MoveNext())
		{
			return enumerator2.Current;
		}

		return default(T);
	}

	public static T First<T, P1>(this PredicateEnumerator<T, P1> enumerator)
	{
		var enumerator2 = enumerator.GetEnumerator();
		if (enumerator2.MoveNext())
		{
			return enumerator2.Current;
		}

		return default(T);
	}

	public static T First<T, P1, P2>(this PredicateEnumerator<T, P1, P2> enumerator)
	{
		var enumerator2 = enumerator.GetEnumerator();
		if (enumerator2.MoveNext())
		{
			return enumerator2.Current;
		}

		return default(T);
	}
}


/// <summary>
/// Acts as both enumerable and enumerator. foreach binds to the public struct GetEnumerator, so no
/// interface object is created. The interface paths box the struct and log a warning.
/// </summary>
public struct PredicateEnumerator<T> : IEnumerable<T>, IEnumerator<T>, System.Collections.IEnumerable, System.Collections.IEnumerator, System.IDisposable
{
	private readonly List<T> m_collection;
	private readonly System.Predicate<T> m_predicate;

	/// <summary>
	/// Holds one past the current position: 0 means before the first item, so Current reads
	/// m_collection[m_index - 1].
	/// </summary>
	private int m_index;


	public PredicateEnumerator (List<T> collection, System.Predicate<T> predicate)
	{
		m_collection = collection;
		m_predicate = predicate;

		m_index = 0;
	}

	/// <summary>
	/// Returns a fresh copy at index 0, so iteration always starts from the beginning whatever this
	/// instance's position.
	/// </summary>
	public PredicateEnumerator<T> GetEnumerator()
	{
		return new PredicateEnumerator<T>(m_collection, m_predicate);
	}

	#region IEnumerator

	public T Current
	{
		get
		{
			// Reading Current before the first MoveNext, or with a null list, logs an error and
			// yields default(T).
			if ((m_collection == null) || (m_index == 0))
			{
				DKCLog.Error("Accessed uninitialised enumerator");
				return default(T);
			}

			return m_collection[m_index - 1];
		}
	}

	/// <summary>
	/// Advances until an item passes the predicate or the index runs past Count. The &amp;&amp;
	/// short-circuit keeps the predicate from seeing an out-of-range index. For [1,2,3,4] with an
	/// even test, the first call tries index 1 (value 1, fails), then index 2 (value 2, passes) and
	/// returns true with Current = 2. A null list returns false.
	/// </summary>
	public bool MoveNext()
	{
		bool keepGoing = true;

		do
		{
			++m_index;

			keepGoing = ((m_collection != null) && (m_index <= m_collection.Count));
		}
		while (keepGoing && m_predicate(m_collection[m_index - 1]) == false);

		return keepGoing;
	}

	public void Reset()
	{
		m_index = 0;
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		DKCLog.Warning("Accessed PredicateEnumerator using the IEnumerable<T> interface!");
		return GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		DKCLog.Warning("Accessed PredicateEnumerator using the IEnumerable interface!");
		return GetEnumerator();
	}

	object System.Collections.IEnumerator.Current
	{
		get
		{
			DKCLog.Warning("Accessed PredicateEnumerator using the IEnumerator interface!");
			return Current;
		}
	}

	#endregion IEnumerator


	/// <summary>
	/// Has no resources to release; it exists to satisfy IDisposable for foreach.
	/// </summary>
	public void Dispose()
	{
		return;
	}
}


/// <summary>
/// Same walk as the one-argument version, but m_p1 is handed to the predicate on every test, and
/// the interface paths do not log warnings.
/// </summary>
public struct PredicateEnumerator<T, P1> : IEnumerable<T>, IEnumerator<T>, System.Collections.IEnumerable, System.Collections.IEnumerator, System.IDisposable
{
	private readonly List<T> m_collection;
	private readonly System.Func<T, P1, bool> m_predicate;
	private readonly P1 m_p1;

	private int m_index;


	public PredicateEnumerator (List<T> collection, System.Func<T, P1, bool> predicate, P1 p1)
	{
		m_collection = collection;
		m_predicate = predicate;
		m_p1 = p1;

		m_index = 0;
	}
	
	public PredicateEnumerator<T, P1> GetEnumerator()
	{
		return new PredicateEnumerator<T, P1>(m_collection, m_predicate, m_p1);
	}

	#region IEnumerator

	public T Current
	{
		get
		{
			if ((m_collection == null) || (m_index == 0))
			{
				DKCLog.Error("Accessed uninitialised enumerator");
				return default(T);
			}

			return m_collection[m_index - 1];
		}
	}

	public bool MoveNext()
	{
		bool keepGoing = true;

		do
		{
			++m_index;

			keepGoing = ((m_collection != null) && (m_index <= m_collection.Count));
		}
		while (keepGoing && m_predicate(m_collection[m_index - 1], m_p1) == false);

		return keepGoing;
	}

	public void Reset()
	{
		m_index = 0;
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	object System.Collections.IEnumerator.Current
	{
		get
		{
			return Current;
		}
	}

	#endregion IEnumerator

	public void Dispose()
	{
		return;
	}
}
