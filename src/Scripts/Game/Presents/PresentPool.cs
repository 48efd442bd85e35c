/// <summary>
/// Prefab pool of BasePresent instances, adding nothing to PrefabPool.
/// </summary>
public class PresentPool : PrefabPool<BasePresent>
{
}
