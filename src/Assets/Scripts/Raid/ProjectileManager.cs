using System.Collections.Generic;

/// <summary>
/// The projectiles one side has in the air: fires them, moves them on, drops them when done, and tells the
/// RaidManager's listeners (the visuals) about each one added and removed.
/// </summary>
public sealed class ProjectileManager
{
    private readonly List<Projectile> m_projectiles = new List<Projectile>();

    public Projectile Spawn(Character attacker, Character target)
    {
        Projectile projectile = new Projectile(attacker, target);
        m_projectiles.Add(projectile);

        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        if (raidManager != null && raidManager.OnProjectileAdded != null)
        {
            raidManager.OnProjectileAdded(projectile);
        }
        return projectile;
    }

    public void Update(double deltaTime)
    {
        for (int i = m_projectiles.Count - 1; i >= 0; i--)
        {
            Projectile projectile = m_projectiles[i];
            projectile.Update(deltaTime);

            if (projectile.IsFinished)
            {
                m_projectiles.RemoveAt(i);
                NotifyRemoved(projectile);
            }
        }
    }

    public void Clear()
    {
        for (int i = m_projectiles.Count - 1; i >= 0; i--)
        {
            Projectile projectile = m_projectiles[i];
            m_projectiles.RemoveAt(i);
            NotifyRemoved(projectile);
        }
    }

    private static void NotifyRemoved(Projectile projectile)
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        if (raidManager != null && raidManager.OnProjectileRemoved != null)
        {
            raidManager.OnProjectileRemoved(projectile);
        }
    }
}
