/*
 * Serializable records describe each tutorial: its ID, its skip and start condition lists, its
 * action list and a save flag. A ScriptableObject holds all tutorials along with character data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialActionData
{
    public TutorialActionTypes ActionType;
    /// <summary>
    /// Parameters are kept as strings and parsed by position in the factories.
    /// </summary>
    public string[] Parameters = new string[0];
}

[Serializable]
public class TutorialConditionData
{
    public TutorialConditionTypes ConditionType;
    public string[] Parameters = new string[0];
}

[Serializable]
public class TutorialData
{
	public string TutorialID = String.Empty;

    public List<TutorialConditionData> SkipConditions = new List<TutorialConditionData>();
    public List<TutorialConditionData> Conditions = new List<TutorialConditionData>();
    public List<TutorialActionData> Actions = new List<TutorialActionData>();

    public bool SaveWhenCompleted = true;

	public Color EditorColor = Color.white;
}

public class TutorialDataSO : ScriptableObject
{
	public List<TutorialData> AllTutorials = new List<TutorialData>();

	public List<TutorialCharacterData> Characters = new List<TutorialCharacterData>();

	/// <summary>
	/// Linear search on identifier that returns the first match, or null when none matches.
	/// </summary>
	public TutorialCharacterData GetCharacter(string character)
	{
		for(int i = 0; i < Characters.Count; ++i)
		{
			if (Characters[i].CharacterIdentifier == character)
			{
				return Characters[i];
			}
		}
		return null;
	}
}
