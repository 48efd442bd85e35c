/*
 * Receives animation events on a trap visual and forwards them to the RaidTrap found in its
 * parents or to that trap's Trap. Both are looked up on first use and cached; while either is
 * missing the lookup repeats on the next event, and DealDamage and Death do nothing.
 */
using UnityEngine;

public class TrapAnimEvent : MonoBehaviour
{
    private RaidTrap m_raidTrap;
    private IAnimatedUnit m_trap;
    
    private RaidTrap GetCachedRaidTrap()
    {
        if (m_raidTrap == null)
        {
            RaidTrap raidTrap = GetComponentInParent<RaidTrap>();
            if (raidTrap != null)
            {
                m_raidTrap = raidTrap;
            }
        }

        return m_raidTrap;
    }
    
    private IAnimatedUnit GetCachedTrap()
    {
        if (m_trap == null)
        {
            RaidTrap raidTrap = GetCachedRaidTrap();
            if (raidTrap != null)
            {
                m_trap = raidTrap.Trap;
            }
        }

        return m_trap;
    }


    public void DealDamage()
    {
        if (GetCachedTrap() != null)
        {
            GetCachedTrap().HandleAnimDealDamage();
        }
    }

    public void Death()
    {
        if (GetCachedTrap() != null)
        {
            GetCachedTrap().HandleAnimDeathComplete();
        }
    }
    
    public void PlayFootStep()
    {
        GetCachedRaidTrap().SoundController.PlayFootStepSound();
    }
}
