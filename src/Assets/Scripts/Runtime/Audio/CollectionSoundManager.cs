/*
 * Plays per-collectable sounds by looking up clip groups in a database that LoadData loads and
 * sending them to the SoundManager that Initialise fetches, so both calls must come before any
 * play method. The public character, trap and spell card overloads each reduce their subject to a
 * definition ID and share one private lookup. Characters and traps outside the current environment
 * are silenced. Each clip group either redirects to a shared SFX key that SoundManager resolves,
 * or supplies a random clip from its own list through GetRandomSound. Poke sounds take a separate
 * path that can fall back to the plain Poke group.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CollectionSoundManager : SingletonInstance<CollectionSoundManager>, IInitialised, IDataLoadable
{
    [SerializeField]
    private AudioMixerGroup m_globalAttackAudioMixer;
    
    private SoundManager m_soundManager;
    private CollectionAudioDatabase m_database;

    private AudioSource m_globalAudioSource;

    public void Initialise()
    {
        m_soundManager = ManagerCollection.Get<SoundManager>();
    }

    public void Shutdown()
    {

    }

    public AudioSource PlaySound(CollectionAudioKey key, Character character, AudioProducer caller = null, AudioSource source = null)
    {
        // A null character, or one whose EnvironmentIndex differs from the current environment,
        // returns null, so only the active environment is heard.
        if (character == null || character.EnvironmentIndex != EnvironmentManager.CurrentEnvironmentIndex)
        {
            return null;
        }

        return PlaySound(key, character.Definition.ID, caller, source);
    }

    public AudioSource PlaySound(CollectionAudioKey key, Trap trap, AudioProducer caller = null, AudioSource source = null)
    {
        if (trap == null || trap.EnvironmentIndex != EnvironmentManager.CurrentEnvironmentIndex)
        {
            return null;
        }

        return PlaySound(key, trap.Definition.ID, caller, source);
    }

    public AudioSource PlaySound(CollectionAudioKey key, SpellCard spellCard, AudioProducer caller = null, AudioSource source = null)
    {
        if (spellCard == null)
        {
            return null;
        }

        return PlaySound(key, spellCard.Definition.ID, caller, source);
    }

    private AudioSource PlaySound(CollectionAudioKey key, string collectionID, AudioProducer caller = null, AudioSource source = null)
    {
        // No group for this ID and key means no sound and a null result.
        CollectionAudioDefinition.CollectionClipGroup group = m_database.Find(collectionID, key);
        if (group == null)
        {
            return null;
        }

        AudioSource audioSource;
        // A redirect hands playback to SoundManager's 3D sound type, and any caller passed in is
        // ignored on this branch.
        if (group.RedirectSoundKey != SFXAudioKey.None)
        {
            audioSource = m_soundManager.Play3DSoundType(group.RedirectSoundKey, source, false, false);
        }
        else
        {
            AudioClip audio = GetRandomSound(group);
            if (caller != null)
            {
                // When an AudioProducer is supplied it plays the clip itself, and its returned
                // source is what the caller receives.
                return caller.PlaySound(audio, group.Mixer, source);
            }
            else
            {
                audioSource = m_soundManager.PlaySound(audio, group.Mixer, source);
            }
        }

        return audioSource;
    }

    public AudioSource PlayPokeSound(IDataBasedUnit collectable, CollectionAudioKey pokeType = CollectionAudioKey.Poke, bool canPlayMultiple = false, bool fallbackToPoke = false)
    {
        // Nothing plays for a null collectable or while the global source is still playing.
        if (collectable == null || m_globalAudioSource != null && m_globalAudioSource.isPlaying)
        {
            return null;
        }

        CollectionAudioDefinition characterDefinition = m_database.GetDefinitionByStringId(collectable.Id, true);
        if (characterDefinition == null)
        {
            // When fallbackToPoke is set, a non-Poke request retries once as Poke; the retry
            // cannot recurse again because its pokeType is Poke.
            if (fallbackToPoke && pokeType != CollectionAudioKey.Poke)
            {
                return PlayPokeSound(collectable, CollectionAudioKey.Poke, canPlayMultiple, fallbackToPoke);
            }

            return null;
        }

        CollectionAudioDefinition.CollectionClipGroup collectableGroup = characterDefinition.GetClipGroup(pokeType);
        // A group counts as missing when it has neither clips nor a redirect key.
        if (collectableGroup == null || (collectableGroup.ClipList.Count == 0 && collectableGroup.RedirectSoundKey == SFXAudioKey.None))
        {
            if (fallbackToPoke && pokeType != CollectionAudioKey.Poke)
            {
                return PlayPokeSound(collectable, CollectionAudioKey.Poke, canPlayMultiple, fallbackToPoke);
            }

            return null;
        }

        AudioMixerGroup mixer = collectableGroup.Mixer;
        // A non-Poke type such as Attack still uses the Poke group's mixer when that group exists,
        // and keeps its own mixer otherwise.
        if (pokeType != CollectionAudioKey.Poke)
        {
            CollectionAudioDefinition.CollectionClipGroup pokeGroup = characterDefinition.GetClipGroup(CollectionAudioKey.Poke);
            if (pokeGroup != null)
            {
                mixer = pokeGroup.Mixer;
            }
        }

        if (collectableGroup.RedirectSoundKey != SFXAudioKey.None)
        {
            return m_soundManager.PlayPokeSound(collectableGroup.RedirectSoundKey, mixer, canPlayMultiple);
        }
        else
        {
            AudioClip audio = GetRandomSound(collectableGroup);
            return m_soundManager.PlayPokeSound(audio, mixer, canPlayMultiple);
        }
    }

    public void PlayAttackSoundForCollectable(ICollectable collectable, bool playAsPoke)
    {
        // Poke mode plays the Attack group through the poke path with default options; otherwise
        // only Character and Trap collectables produce a sound.
        if (playAsPoke)
        {
            PlayPokeSound(collectable, CollectionAudioKey.Attack);
        }
        else if (collectable is Character)
        {
            PlaySound(CollectionAudioKey.Attack, collectable as Character);
        }
        else if (collectable is Trap)
        {
            PlaySound(CollectionAudioKey.Attack, collectable as Trap);
        }
    }

    /// <summary>
    /// Picks a random clip pair and increments its play count. Once any pair's count goes above the
    /// threshold, every pair in the group is reset to zero. With a threshold of 3, the fourth pick
    /// of one pair clears all counts. A null pick returns null and changes no counts.
    /// </summary>
    public AudioClip GetRandomSound(CollectionAudioDefinition.CollectionClipGroup group)
    {
        AudioDatabase.ClipPair pair = group.ClipList.GetRandom();
        if (pair == null)
        {
            return null;
        }

        pair.PlayCount++;
        if (pair.PlayCount > AudioDatabase.SFXClipGroup.PlayCountThreashold)
        {
            for (int i = group.ClipList.Count - 1; i >= 0; --i)
            {
                group.ClipList[i].PlayCount = 0;
            }
        }

        return pair.Clip;
    }

    public void LoadData(IDataLoader loader)
    {
        // Every play path reads m_database, so this has to run before any sound is requested.
        m_database = loader.Load<CollectionAudioDatabase>(CollectionAudioDatabase.ResourcesDataFile);
    }

    #region Player+Dungeon Sounds
    /// <summary>
    /// A None type returns the given source unchanged. Otherwise a missing source is taken from
    /// SoundManager's 3D pool, and the result is null if none is available or if the character has
    /// no group for this type.
    /// </summary>
    public AudioSource Play3DSoundType(CollectionAudioKey type, Character character, AudioSource source, bool overridePrevious = false, bool doLoop = false)
    {
        if (type == CollectionAudioKey.None)
        {
            return source;
        }

        if (source == null)
        {
            source = m_soundManager.Get3DAudioSource().Source;
        }

        if (source == null)
        {
            return null;
        }

        var audioDefinition = m_database.Find(character.Definition.ID, type);
        if (audioDefinition == null)
        {
            return null;
        }

        if (audioDefinition.RedirectSoundKey != SFXAudioKey.None)
        {
            m_soundManager.Play3DSoundType(audioDefinition.RedirectSoundKey, source, overridePrevious, doLoop);
        }
        else
        {
            AudioClip audioClip = GetRandomSound(audioDefinition);
            m_soundManager.PlaySound(audioClip, audioDefinition.Mixer, source, overridePrevious, doLoop);
        }

        // The source is returned whether the redirect branch or the clip branch played the sound.
        return source;
    }

    #endregion Player+Dungeon Sounds

    /// <summary>
    /// Applies the same environment filter as PlaySound but returns nothing to the caller.
    /// </summary>
    public void PlaySoundAtPoint(CollectionAudioKey key, Character character, Vector3 position, AudioProducer caller = null, AudioSource source = null)
    {
        if (character == null || character.EnvironmentIndex != EnvironmentManager.CurrentEnvironmentIndex)
        {
            return;
        }

        CollectionAudioDefinition.CollectionClipGroup group = m_database.Find(character.Definition.ID, key);
        if (group == null)
        {
            return;
        }

        // The pooled source is moved to the given position only when the caller did not pass a
        // source, so a supplied source plays from wherever it already is.
        if (source == null)
        {
            SoundManager.PlaySoundAtPoint soundHolder = m_soundManager.Get3DAudioSource();
            soundHolder.WorldObject.transform.position = position;
            source = soundHolder.Source;
        }

        if (group.RedirectSoundKey != SFXAudioKey.None)
        {
            m_soundManager.Play3DSoundType(group.RedirectSoundKey, source, false, false);
        }
        else
        {
            AudioClip audio = GetRandomSound(group);
            // With a caller, the AudioProducer plays the clip instead of SoundManager, as in the
            // private PlaySound.
            if (caller != null)
            {
                caller.PlaySound(audio, group.Mixer, source);
            }
            else
            {
                m_soundManager.PlaySound(audio, group.Mixer, source);
            }
        }
    }
}
