using UnityEngine;

/// <summary>
/// The sounds a character on the raid field makes. The overloads taking a source play through that source.
/// </summary>
public interface ICharacterSoundBase
{
    void Initialize(RaidCharacter character);

    AudioSource PlayHitSound();
    AudioSource PlayFootStepSound();
    AudioSource PlayDeathSound();
    AudioSource PlayPokeSound();
    AudioSource PlayAttackSound();
    AudioSource PlaySpecialAttackSound();
    AudioSource PlayEnterSound();

    AudioSource PlayEnterSound(AudioSource source);
    AudioSource PlayHitSound(AudioSource source);
    AudioSource PlayAttackSound(AudioSource source);
    AudioSource PlaySpecialAttackSound(AudioSource source);
    AudioSource PlayPokeSound(AudioSource source);
    AudioSource PlayFootStepSound(AudioSource source);
    AudioSource PlayDeathSound(AudioSource source);
}
