/*
 * Picks a random item by weight, but only among the items with the fewest plays, so less-played
 * entries come up first. Each call sorts a copy into one shared static list.
 */
using System.Collections.Generic;
using UnityEngine;

public static class WeightUtil
{
    private static List<IWeighted> m_cachedList = new List<IWeighted>();

    public static T GetRandom<T>(List<T> weightedItems) where T : IWeighted
    {
        int count = weightedItems.Count;
        if(count == 0)
        {
            return default(T);
        }
        if (count == 1)
        {
            return weightedItems[0];
        }
        List<IWeighted> sortedList = GetSortedList(weightedItems);

        int lowestPlayCount = int.MaxValue;
        int sum = 0;
        for (int i = 0; i < count; i++)
        {
            // lowestPlayCount starts at int.MaxValue, so the first (smallest) item always passes;
            // the loop stops at the first higher count.
            if (sortedList[i].ItemPlayCount() > lowestPlayCount) break; // Bail as we don't care about the rest.
            lowestPlayCount = Mathf.Min(lowestPlayCount, (int)sortedList[i].ItemPlayCount());
            sum+= sortedList[i].ItemWeight();
        }

        int limit = sortedList.Count;
        int runningCount = 0;
        // Example: weights 3 and 1 at play count 0 give a sum of 4; rand 0 to 2 picks the first in
        // sorted order and 3 picks the second. If the weights sum to 0, rand is 0, no item passes
        // and default is returned.
        int rand = UnityEngine.Random.Range(0, sum);

        for (int i = 0; i < limit; i++)
        {
            if (sortedList[i].ItemPlayCount() > lowestPlayCount) break; // Bail as we don't care about the rest.
            runningCount += sortedList[i].ItemWeight();
            if (rand < runningCount)
                return (T)sortedList[i];
        }

        return default(T);
    }

    private static List<IWeighted> GetSortedList<T>(List<T> weightedItems) where T : IWeighted
    {
        // The cached list is reused, so the next call replaces its contents.
        m_cachedList.Clear();
        for (int i = weightedItems.Count - 1; i >= 0; i--)
        {
            m_cachedList.Add(weightedItems[i]);
        }
        m_cachedList.Sort(SortByPlayCount);
        return m_cachedList;
    }

    private static int SortByPlayCount<T>(T p1, T p2) where T : IWeighted
    {
        return p1.ItemPlayCount().CompareTo(p2.ItemPlayCount());
    }
}
