/*
 * Registers a handler for the expired-session error after the base setup. When a request fails
 * with that error, the error's name and numeric code become the default server error context, and
 * the error is logged with that code.
 */
using UnityEngine;

using AppServer;

public class RequestErrorHandler : BaseRequestErrorHandler 
{
    /// <summary>
    /// Initialise the specified pcubedManager and serverManager.
    /// </summary>
    /// <param name="pcubedManager">Pcubed manager.</param>
    /// <param name="serverManager">Server manager.</param>
    public override void Initialise(MelriLor.PCubed.PCubedManager pcubedManager, BaseAppServerManager serverManager)
    {
        base.Initialise(pcubedManager, serverManager);

        AddErrorHandler(Error.ExpiredSession, OnSessionExpired);
    }


    private void OnSessionExpired(Request request)
    {
        SetDefaultServerErrorContext(request.Status.Error.ToString(), (int)request.Status.Error);
        LogServerError("App server session expired.", (int)request.Status.Error);
    }
}
