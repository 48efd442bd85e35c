using System;
using System.Collections.Generic;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Puts the raids on screen in the environment: makes the visuals of the raiders, projectiles and impacts of
/// the current raid and of the traps assigned to the rooms being shown, shows only what belongs to the
/// environment being looked at, and keeps track of the live spell visuals.
/// </summary>
public class EnvironmentRaidManager : MonoBehaviour
{
    // How long an impact stays when its animation does not say it has finished
    private const float IMPACT_LIFETIME_SECONDS = 1.0f;

    private struct LiveImpact
    {
        public RaidProjectileImpact Impact;
        public float TimeRemaining;
    }

    // The raid field of the top floor, where raiders gather before entering the first room
    [SerializeField]
    private RaidLocators m_raidLocators = null;

    private RaidManager m_raidManager = null;

    private readonly List<RaidAttacker> m_attackers = new List<RaidAttacker>();
    private readonly Dictionary<Projectile, RaidProjectile> m_projectiles = new Dictionary<Projectile, RaidProjectile>();
    private readonly List<LiveImpact> m_impacts = new List<LiveImpact>();
    private readonly Dictionary<int, RaidTrap> m_trapsByRoom = new Dictionary<int, RaidTrap>();
    private readonly List<SpellVisual> m_spellVisuals = new List<SpellVisual>();

    public RaidLocators RaidLocators
    {
        get { return m_raidLocators; }
    }

    public void Initialise()
    {
        m_raidManager = ManagerCollection.Get<RaidManager>();
        m_raidManager.OnRaidStarted += HandleRaidStarted;
        m_raidManager.OnRaidCleanUp += HandleRaidCleanUp;
        m_raidManager.OnProjectileAdded += HandleProjectileAdded;
        m_raidManager.OnProjectileRemoved += HandleProjectileRemoved;
        m_raidManager.OnProjectileImpactAdded += HandleProjectileImpactAdded;
        m_raidManager.OnProjectileImpactRemoved += HandleProjectileImpactRemoved;
    }

    public void Shutdown()
    {
        if (m_raidManager != null)
        {
            m_raidManager.OnRaidStarted -= HandleRaidStarted;
            m_raidManager.OnRaidCleanUp -= HandleRaidCleanUp;
            m_raidManager.OnProjectileAdded -= HandleProjectileAdded;
            m_raidManager.OnProjectileRemoved -= HandleProjectileRemoved;
            m_raidManager.OnProjectileImpactAdded -= HandleProjectileImpactAdded;
            m_raidManager.OnProjectileImpactRemoved -= HandleProjectileImpactRemoved;
        }

        DestroyRaidVisuals(-1);
        DestroyTraps();
    }

    // Clears what is shown in an environment that is about to show another dungeon (or its own again)
    public void CleanUpForPvP(int environmentIndex)
    {
        DestroyRaidVisuals(environmentIndex);
        DestroyTraps();

        for (int i = m_spellVisuals.Count - 1; i >= 0; i--)
        {
            SpellVisual visual = m_spellVisuals[i];
            if (visual == null)
            {
                m_spellVisuals.RemoveAt(i);
            }
            else if (visual.EnvironmentIndex == environmentIndex)
            {
                visual.Kill();
            }
        }
    }

    public void AddSpellVisual(SpellVisual visual)
    {
        if (visual != null && !m_spellVisuals.Contains(visual))
        {
            m_spellVisuals.Add(visual);
        }
    }

    public void RemoveSpellVisual(SpellVisual visual)
    {
        m_spellVisuals.Remove(visual);
    }

    private void Update()
    {
        if (SingletonInstance<EnvironmentManager>.Instance == null)
        {
            return;
        }

        int environmentIndex = EnvironmentManager.CurrentEnvironmentIndex;

        for (int i = m_attackers.Count - 1; i >= 0; i--)
        {
            if (m_attackers[i] == null)
            {
                m_attackers.RemoveAt(i);
                continue;
            }
            SetShown(m_attackers[i], m_attackers[i].ShouldShow(environmentIndex));
        }

        foreach (RaidProjectile projectile in m_projectiles.Values)
        {
            // A projectile hides itself on impact; only bring back the ones still flying
            if (projectile != null && projectile.Projectile.CurrentState != Projectile.State.Impact && projectile.Projectile.CurrentState != Projectile.State.Death)
            {
                SetShown(projectile, projectile.ShouldShow(environmentIndex));
            }
        }

        UpdateImpacts(Time.deltaTime);
        UpdateTraps(environmentIndex);
    }

    #region Raiders

    private void HandleRaidStarted(Raid raid)
    {
        if (raid == null || raid.RaidingParty == null)
        {
            return;
        }

        List<Raider> raiders = raid.RaidingParty.AliveRaiders;
        for (int i = 0; i < raiders.Count; i++)
        {
            CreateAttacker(raiders[i], raid.RaidingParty);
        }
    }

    private void HandleRaidCleanUp(Raid raid)
    {
        int environmentIndex = (raid != null && raid.Environment != null) ? raid.Environment.Index : -1;
        DestroyRaidVisuals(environmentIndex);
    }

    private void CreateAttacker(Raider raider, RaidingParty party)
    {
        try
        {
            GameObject attackerObject = Spawn(m_raidManager.AttackerTemplate, "RaidAttacker");
            RaidAttacker attacker = attackerObject.GetComponent<RaidAttacker>();
            if (attacker == null)
            {
                attacker = attackerObject.AddComponent<RaidAttacker>();
            }
            attacker.Initialise(raider, party);
            m_attackers.Add(attacker);
        }
        catch (Exception e)
        {
            DKCLog.Exception(e);
        }
    }

    #endregion

    #region Projectiles

    private void HandleProjectileAdded(Projectile projectile)
    {
        IFloor floor = EnvironmentManager.GetFloor(projectile.RoomIndex);
        if (floor == null || floor.RaidLocators == null || floor.RaidLocators.StartLocator == null || floor.RaidLocators.EndLocator == null)
        {
            return;
        }

        try
        {
            GameObject projectileObject = Spawn(m_raidManager.ProjectileTemplate, "RaidProjectile");
            RaidProjectile visual = projectileObject.GetComponent<RaidProjectile>();
            if (visual == null)
            {
                visual = projectileObject.AddComponent<RaidProjectile>();
            }

            // Starts where the attacker stands
            Vector3 start = floor.RaidLocators.StartLocator.localPosition;
            Vector3 end = floor.RaidLocators.EndLocator.localPosition;
            Vector3 startPosition = start + (end - start) * projectile.Attacker.RoomPosition;

            m_projectiles[projectile] = visual;
            visual.Initialise(projectile, startPosition);
        }
        catch (Exception e)
        {
            DKCLog.Exception(e);
        }
    }

    private void HandleProjectileRemoved(Projectile projectile)
    {
        RaidProjectile visual;
        if (m_projectiles.TryGetValue(projectile, out visual))
        {
            m_projectiles.Remove(projectile);
            if (visual != null)
            {
                Destroy(visual.gameObject);
            }
        }
    }

    private void HandleProjectileImpactAdded(Projectile projectile, Vector3 position)
    {
        IFloor floor = EnvironmentManager.GetFloor(projectile.RoomIndex);
        GameObject impactObject = new GameObject("RaidProjectileImpact");
        Transform parent = (floor != null && floor.RaidLocators != null && floor.RaidLocators.AttackerLocator != null) ? floor.RaidLocators.AttackerLocator : transform;
        impactObject.transform.SetParent(parent, false);
        impactObject.transform.localPosition = position;

        RaidProjectileImpact impact = impactObject.AddComponent<RaidProjectileImpact>();
        impact.Initialise(projectile.EnvironmentIndex);
        m_impacts.Add(new LiveImpact { Impact = impact, TimeRemaining = IMPACT_LIFETIME_SECONDS });
    }

    private void HandleProjectileImpactRemoved(RaidProjectileImpact impact)
    {
        for (int i = m_impacts.Count - 1; i >= 0; i--)
        {
            if (m_impacts[i].Impact == impact)
            {
                m_impacts.RemoveAt(i);
            }
        }

        if (impact != null)
        {
            Destroy(impact.gameObject);
        }
    }

    private void UpdateImpacts(float deltaTime)
    {
        int environmentIndex = EnvironmentManager.CurrentEnvironmentIndex;
        for (int i = m_impacts.Count - 1; i >= 0; i--)
        {
            LiveImpact live = m_impacts[i];
            live.TimeRemaining -= deltaTime;

            if (live.Impact == null || live.TimeRemaining <= 0.0f)
            {
                m_impacts.RemoveAt(i);
                if (live.Impact != null)
                {
                    Destroy(live.Impact.gameObject);
                }
                continue;
            }

            live.Impact.gameObject.SetActive(live.Impact.EnvironmentIndex == environmentIndex);
            m_impacts[i] = live;
        }
    }

    #endregion

    #region Traps

    // Keeps a trap visual in each room of the shown environment that has a trap assigned in the setup in play
    private void UpdateTraps(int environmentIndex)
    {
        if (environmentIndex < 0 || !EnvironmentManager.IsInitialised)
        {
            return;
        }

        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        int roomCount = ManagerCollection.Get<CurrencyGeneratorManager>().MaxGeneratorsPerGroup;

        for (int room = 0; room < roomCount; room++)
        {
            Trap trap = setup.GetAssignedTrap(environmentIndex, room);

            RaidTrap shown;
            m_trapsByRoom.TryGetValue(room, out shown);
            if (shown != null && (shown.Trap != trap || !shown.ShouldShow(environmentIndex)))
            {
                Destroy(shown.gameObject);
                shown = null;
            }
            if (shown == null)
            {
                m_trapsByRoom.Remove(room);
            }

            if (shown == null && trap != null)
            {
                RoomUI roomUI = EnvironmentManager.GetFloor(room) as RoomUI;
                if (roomUI != null && roomUI.RaidLocators != null && roomUI.RaidLocators.TrapLocator != null)
                {
                    CreateTrap(trap, roomUI, room);
                }
            }
        }
    }

    private void CreateTrap(Trap trap, RoomUI room, int roomIndex)
    {
        try
        {
            GameObject trapObject = Spawn(m_raidManager.TrapTemplate, "RaidTrap");
            RaidTrap raidTrap = trapObject.GetComponent<RaidTrap>();
            if (raidTrap == null)
            {
                raidTrap = trapObject.AddComponent<RaidTrap>();
            }
            m_trapsByRoom[roomIndex] = raidTrap;
            raidTrap.Initialise(trap, room);
        }
        catch (Exception e)
        {
            DKCLog.Exception(e);
        }
    }

    private void DestroyTraps()
    {
        foreach (RaidTrap trap in m_trapsByRoom.Values)
        {
            if (trap != null)
            {
                Destroy(trap.gameObject);
            }
        }
        m_trapsByRoom.Clear();
    }

    #endregion

    private GameObject Spawn(GameObject template, string name)
    {
        GameObject spawned = template != null ? Instantiate(template) : new GameObject(name);
        spawned.transform.SetParent(transform, false);
        spawned.SetActive(true);
        return spawned;
    }

    private static void SetShown(RaidCharacter character, bool shown)
    {
        if (character.gameObject.activeSelf != shown)
        {
            character.gameObject.SetActive(shown);
        }
    }

    // Destroys the raiders, projectiles and impacts shown in an environment (-1: all of them)
    private void DestroyRaidVisuals(int environmentIndex)
    {
        for (int i = m_attackers.Count - 1; i >= 0; i--)
        {
            RaidAttacker attacker = m_attackers[i];
            if (attacker == null || environmentIndex < 0 || attacker.Character == null || attacker.Character.EnvironmentIndex == environmentIndex)
            {
                if (attacker != null)
                {
                    Destroy(attacker.gameObject);
                }
                m_attackers.RemoveAt(i);
            }
        }

        List<Projectile> removed = new List<Projectile>();
        foreach (KeyValuePair<Projectile, RaidProjectile> pair in m_projectiles)
        {
            if (environmentIndex < 0 || pair.Key.EnvironmentIndex == environmentIndex)
            {
                removed.Add(pair.Key);
                if (pair.Value != null)
                {
                    Destroy(pair.Value.gameObject);
                }
            }
        }
        for (int i = 0; i < removed.Count; i++)
        {
            m_projectiles.Remove(removed[i]);
        }

        for (int i = m_impacts.Count - 1; i >= 0; i--)
        {
            RaidProjectileImpact impact = m_impacts[i].Impact;
            if (impact == null || environmentIndex < 0 || impact.EnvironmentIndex == environmentIndex)
            {
                if (impact != null)
                {
                    Destroy(impact.gameObject);
                }
                m_impacts.RemoveAt(i);
            }
        }
    }
}
