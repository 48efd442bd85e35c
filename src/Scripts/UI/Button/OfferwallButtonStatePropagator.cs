/*
 * Keeps the attached DKCButton in its Normal state only while an offerwall is available and the
 * network state is Online, checking both every frame and disabling the button otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(DKCButton))]
public class OfferwallButtonStatePropagator : MonoBehaviour
{
    private DKCButton m_button;

    private void Start()
    {
        m_button = GetComponent<DKCButton>();
    }

    private void Update()
    {
        if (m_button != null)
        {
            bool isReady = MelriLor.Advertising.Advertising.IsOfferwallAvailable()
                && MelriLor.Core.NetworkState.CurrentState == MelriLor.Core.NetworkState.Status.Online;
            m_button.SetState(isReady ? DKCButton.ButtonStates.Normal : DKCButton.ButtonStates.Disabled);
        }
    }
}
