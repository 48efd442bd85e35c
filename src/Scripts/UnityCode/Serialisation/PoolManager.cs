/*
 * Spawns a pooled goblin poof under a parent, starts its animation, and asks the pool to despawn
 * it after four seconds.
 */
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    [SerializeField]
    private GoblinPoofPool m_goblinPoofPool;
    [SerializeField]
    private GoblinPoof m_goblinPoofPrefab;

    public GoblinPoof CreateGoblinPoof(Transform parent)
    {
        var gp = m_goblinPoofPool.Spawn(m_goblinPoofPrefab, parent, true);
        gp.PlayAnimation();
        m_goblinPoofPool.Despawn(gp, 4f);
        return gp;
    }
}
