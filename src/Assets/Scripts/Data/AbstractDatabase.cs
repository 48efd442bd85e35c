/*
 * Empty ScriptableObject base for database assets; it adds no members.
 */
using UnityEngine;

public abstract class AbstractDatabase : ScriptableObject
{
}
