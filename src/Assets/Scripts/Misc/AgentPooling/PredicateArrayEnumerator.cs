using System;
using System.Collections.Generic;

/// <summary>
/// Enumerates a list of items using a provided predicate to limit the results.
/// </summary>
/// <typeparam name="T">Type of item in list to enumerate through.</typeparam>
public struct PredicateArrayEnumerator<T> : IEnumerator<T>, IEnumerable<T>
{
    private readonly T[] m_collection;
    private readonly Predicate<T> m_predicate;
    /// <summary>
    /// One past the current element: 0 means before the first item, and Current reads m_index - 1.
    /// </summary>
    private int m_index;

    #region Public

    /// <summary>
    /// PredicateEnumerator Constructor.
    /// </summary>
    /// <param name="collection">List of Items to enumerate through.</param>
    /// <param name="predicate">Predicate used to limit results.</param>
    public PredicateArrayEnumerator(T[] collection, Predicate<T> predicate)
    {
        m_collection = collection;
        m_predicate = predicate;
        m_index = 0;
    }

    /// <summary>
    /// Gets a copy of itself for a foreach loop.
    /// </summary>
    /// <returns>A PredicateEnumerator.</returns>
    public PredicateArrayEnumerator<T> GetEnumerator()
    {
        // Returns a fresh copy at index 0, so every foreach starts from the first item and this
        // instance's position is left alone.
        return new PredicateArrayEnumerator<T>(m_collection, m_predicate);
    }

    /// <summary>
    /// Gets the element at the iterator's current position.
    /// </summary>
    /// <returns>The item in collection at iterator's current position.</returns>
    public T Current
    {
        get
        {
            // Before the first MoveNext, or with no array, this logs and returns default instead
            // of throwing.
            if (m_collection == null || m_index == 0)
            {
                DKCLog.Error("Accessed uninitialised enumerator");
                return default(T);
            }
            return m_collection[m_index - 1];
        }
    }

    /// <summary>
    /// Moves iterator to the next element.
    /// </summary>
    /// <returns>If iterator has succeeded in moving to the next element.</returns>
    public bool MoveNext()
    {
        var keepGoing = true;
        // Always advances at least once. The bounds test runs before the predicate, so the
        // predicate is never called past the end, and a null array gives false at once. With [a,
        // b, c] and a predicate that accepts only b, the first call rejects a at index 1, stops at
        // index 2 and Current is b.
        do
        {
            m_index++;
            keepGoing = m_collection != null && !(m_index > m_collection.Length);
        } while (keepGoing && !m_predicate(m_collection[m_index - 1]));

        return keepGoing;
    }

    /// <summary>
    /// Resets iterator to initial position.
    /// </summary>
    public void Reset()
    {
        m_index = 0;
    }

    #endregion

    #region Explicit implementations

    /// <summary>
    /// Going through the interface boxes the struct, so the caller gets its own copy.
    /// </summary>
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
        get { return Current; }
    }

    /// <summary>
    /// Default Dispose method.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion

}
