/*
 * Pool of GoblinPoof instances, adding nothing to the PrefabPool base.
 */
using UnityEngine;

public class GoblinPoofPool : PrefabPool<GoblinPoof>
{
}
