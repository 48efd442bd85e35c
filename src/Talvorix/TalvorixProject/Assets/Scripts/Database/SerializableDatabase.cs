/*
 * Lets a database reorder its inherited m_definitions list in place: Sort hands SortBy to
 * List.Sort, so subclasses must override SortBy, as the default only warns and returns 0.
 */
using UnityEngine;

public abstract class SerializableDatabase<T> : Database<T> where T : DatabaseDefinition, new()
{
	protected SerializableDatabase()
	{
	}

	public void Sort()
	{
		this.m_definitions.Sort(new System.Comparison<T>(this.SortBy));
	}

	protected virtual int SortBy(T a, T b)
	{
		Debug.LogWarning("You tried to sort a list that doesn't have a sort method implemented.");
		return 0;
	}
}
