/*
 * Abstract AudioProducer base for character sound controllers. Initialize stores the raid
 * character and the CollectionSoundManager for subclasses to use. Each parameterless play method
 * forwards a null source to its virtual overload, and that overload returns null here. Subclasses
 * override only the sounds they support.
 */
using UnityEngine;

public abstract class ACharacterSoundController : AudioProducer, ICharacterSoundBase
{
    protected CollectionSoundManager m_characterSoundManager;
    protected RaidCharacter m_raidCharacter;

    #region ICharacterSoundBase

    /// <summary>
    /// Subclasses read both fields, so an override that skips this base call leaves them null.
    /// </summary>
    public virtual void Initialize(RaidCharacter character)
    {
        m_raidCharacter = character;
        m_characterSoundManager = ManagerCollection.Get<CollectionSoundManager>();
    }

    /// <summary>
    /// Passing null lets the overriding implementation choose its own source.
    /// </summary>
    public AudioSource PlayHitSound() { return PlayHitSound(null); }
    public AudioSource PlayFootStepSound() { return PlayFootStepSound(null); }
    public AudioSource PlayDeathSound() { return PlayDeathSound(null); }
    public AudioSource PlayPokeSound() { return PlayPokeSound(null); }
    public AudioSource PlayAttackSound() { return PlayAttackSound(null); }
    public AudioSource PlaySpecialAttackSound() { return PlaySpecialAttackSound(null); }
    public AudioSource PlayEnterSound() { return PlayEnterSound(null); }

    /// <summary>
    /// The default plays nothing and returns null; the other virtual overloads below behave the
    /// same way.
    /// </summary>
    public virtual AudioSource PlayEnterSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlayHitSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlayAttackSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlaySpecialAttackSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlayPokeSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlayFootStepSound(AudioSource source)
    {
        return null;
    }

    public virtual AudioSource PlayDeathSound(AudioSource source)
    {
        return null;
    }
    #endregion ICharacterSoundBase
}
