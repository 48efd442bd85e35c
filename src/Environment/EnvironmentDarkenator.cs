/*
 * Shows or hides its own GameObject on request.
 */
using UnityEngine;

public class EnvironmentDarkenator : MonoBehaviour 
{
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

}
