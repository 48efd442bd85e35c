/*
 * Describes one key chest level, giving the chest ID for that level and its cooldown. The level
 * string is both the ID and KeyChestLevel.
 */
using System;
using UnityEngine;

[Serializable]
public class PVPKeyChestDefinition : DatabaseDefinition
{
	public PVPKeyChestDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_keyChestLevel;
		}
	}

	public string KeyChestLevel
	{
		get
		{
			return this.m_keyChestLevel;
		}
	}

	public string KeyChestId
	{
		get
		{
			return this.m_keyChestId;
		}
	}

	public int KeyChestCooldownSeconds
	{
		get
		{
			// The data stores minutes, and this converts them to seconds. For example, 15 minutes
			// gives 900.
			return this.m_keyChestCooldownMinutes * 60;
		}
	}

	[SerializeField]
	private string m_keyChestLevel;

	[SerializeField]
	private string m_keyChestId;

	[SerializeField]
	private int m_keyChestCooldownMinutes;
}
