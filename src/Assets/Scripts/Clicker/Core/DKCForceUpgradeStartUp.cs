using MelriLor.PCubed.AppIntegration;
using UnityEngine;

/// <summary>
/// Put on the initialisation object when the force-upgrade service starts: once the managers are initialised,
/// shows the force-upgrade dialog (which sends the player to the store), then removes itself.
/// </summary>
public class DKCForceUpgradeStartUp : MonoBehaviour
{
    private void Update()
    {
        if (App.CurrentLoadStep <= App.LoadStep.InitialiseManagers)
        {
            return;
        }

        ForceUpgradeHandler.ShowForceUpgradeDialog();
        Destroy(this);
    }
}
