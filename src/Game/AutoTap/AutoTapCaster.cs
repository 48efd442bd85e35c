/*
 * Casts "poison_spell" on a timer for the auto-tap feature from a fixed environment and room,
 * without a character. While active, UpdateTime advances the spell and calls its timer hook on
 * every update. Each applied effect triggers tap damage for the characters in the target's room.
 * Damage always equals the tap damage computed for the caster's location.
 */
using UnityEngine;

public class AutoTapCaster : NonCharacterCaster
{
    private ISpell m_spell;
    private bool m_active;
    private int m_roomIndex;
    private int m_environmentIndex;

    public AutoTapCaster() : base()
    {
        m_spell = SpellFactory.CreateFromDefinitionID(this, "poison_spell");
        m_active = false;
    }

    //NonCharacterCaster
    public override int RoomIndex
    {
        get { return m_roomIndex; }
    }

    public override int EnvironmentIndex
    {
        get { return m_environmentIndex; }
    }

    /// <summary>
    /// Note the argument order: environment first, then room.
    /// </summary>
    public void SetLocation(int environment, int room)
    {
        m_roomIndex = room;
        m_environmentIndex = environment;
    }
    
    public void UpdateTime(double deltaTime)
    {
        if (m_active)
        {
            m_spell.UpdateTime(deltaTime);
            // OnTimer is called on every active update, right after the spell's time is advanced.
            m_spell.OnTimer();
        }
    }

    public void Activate()
    {
        m_active = true;
    }

    public void Deactivate()
    {
        m_active = false;
        // Besides stopping updates, this ends any poison effects the spell still has running.
        m_spell.StopAllEffects();
    }

    public override void OnSpellEffectApplied(OngoingEffect effect, ISpellTarget target)
    {
        if (target != null)
        {
            TapDamageManager.TriggerOnTapDamageForCharactersInRoom(target.EnvironmentIndex, target.RoomIndex);
        }
    }

    public override int GenerateRandomUnmodifiedAttackDamage()
    {
        return DetermineDamage();
    }

    public override int DetermineMinDamage()
    {
        return DetermineDamage();
    }

    public override int DetermineMaxDamage()
    {
        return DetermineDamage();
    }

    /// <summary>
    /// The random, minimum and maximum damage queries all return this same value, so there is no
    /// spread.
    /// </summary>
    private int DetermineDamage()
    {
        TapDamageManager tapDamageManager = ManagerCollection.Get<TapDamageManager>();
        return tapDamageManager.CalculateTapDamage(m_environmentIndex, m_roomIndex);
    }

    /// <summary>
    /// Reports the caster as alive only while it is active.
    /// </summary>
    public override bool IsAlive()
    {
        return m_active;
    }
}
