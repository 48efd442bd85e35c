/*
 * Stores audio for collectables by string ID. Each definition holds clip groups keyed by
 * CollectionAudioKey, and a group can redirect to an SFX key instead of using its own clips. Find
 * resolves the ID first, then the key, and returns null if either is missing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CollectionAudioDatabase", menuName = "DKC/Database/CollectionAudioDatabase")]
public class CollectionAudioDatabase : SerializableDatabase<CollectionAudioDefinition>
{
    /// <summary>
    /// Path that CollectionSoundManager.LoadData passes to the loader.
    /// </summary>
    public const string ResourcesDataFile = "Data/CollectionAudioDatabase";

    public CollectionAudioDefinition.CollectionClipGroup Find(string key, CollectionAudioKey type)
    {
        CollectionAudioDefinition character = GetDefinitionByStringId(key, true);
        if (character == null)
        {
            return null;
        }

        return character.GetClipGroup(type);
    }
}

[System.Serializable]
public class CollectionAudioDefinition : DatabaseDefinition
{
    [System.Serializable]
    public class CollectionClipGroup : AudioDatabase.AudioClipGroup<CollectionAudioKey>
    {
        /// <summary>
        /// Any value other than SFXAudioKey.None makes the players use this SFX key and ignore
        /// ClipList.
        /// </summary>
        public SFXAudioKey RedirectSoundKey;
    }

    [SerializeField]
    private string m_characterID;
    public override string ID { get { return m_characterID; } }

    [SerializeField]
    private List<CollectionClipGroup> m_sounds;
    public List<CollectionClipGroup> Sounds { get { return m_sounds; } }

    /// <summary>
    /// Keeps the given list reference, so later changes to that list show up in this definition.
    /// </summary>
    public void Initialize(string id, List<CollectionClipGroup> group)
    {
        m_characterID = id;
        m_sounds = group;
    }

    /// <summary>
    /// Returns the first group with a matching key, or null if none matches.
    /// </summary>
    public CollectionClipGroup GetClipGroup(CollectionAudioKey type)
    {
        for (int i = 0; i < m_sounds.Count; ++i)
        {
            if (m_sounds[i].Key == type)
            {
                return m_sounds[i];
            }
        }

        return null;
    }
}
