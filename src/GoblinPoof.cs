/*
 * Fires a child animator's appear trigger and places the effect at a world position.
 */
using UnityEngine;

public class GoblinPoof : MonoBehaviour
{
    public void PlayAnimation()
    {
        GetComponentInChildren<Animator>().SetTrigger("GoblinAppear");
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }
}
