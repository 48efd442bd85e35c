/*
 * Creates the request manager, then creates the user and event services and adds them to the
 * shared service list. Every service in that list is then started with the request manager and the
 * online service manager.
 */
using UnityEngine;
using AppServer;

public sealed class ServerManager : BaseAppServerManager 
{
    public UserService UserService { get; private set; }   
    public EventService EventService { get; private set; }  

    protected override void InitialiseServices(OnlineServiceManager onlineServiceManager)
    {
        CreateRequestManager();

        UserService = new UserService();
        EventService = new EventService();

        m_services.Add(UserService);
        m_services.Add(EventService);

        for(int i = 0; i < m_services.Count; ++i)
        {
            var service = m_services[i];
            service.Start(m_requestManager, onlineServiceManager);
        }
    }
}
