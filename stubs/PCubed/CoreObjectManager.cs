// Stand-in for the PCubed client's CoreObjectManager: holds the services of this run, shared by PCubedManager and static callers.
using System;
using System.Collections.Generic;
using MelriLor.PCubed.Services;

namespace MelriLor.PCubed
{
    public static class CoreObjectManager
    {
        private static ServiceRegistry s_serviceManager;

        public static ServiceRegistry ServiceManager => s_serviceManager ??= new ServiceRegistry();

        internal static void Release(ServiceRegistry registry)
        {
            if (s_serviceManager == registry)
            {
                s_serviceManager = null;
            }
        }
    }

    public sealed class ServiceRegistry
    {
        private readonly Dictionary<Type, OnlineService> m_services = new Dictionary<Type, OnlineService>();

        internal ServiceRegistry()
        {
            Add(new UserService());
            Add(new TimeService());
            Add(new MessagingService());
            Add(new LimitedTimeEventService());
            Add(new RemoteConfigService());
            Add(new ReceiptService());
            Add(new DeviceService());
            Add(new PublicUserStateService());
            Add(new PrivateUserStateService());
        }

        internal bool IsConnected { get; set; }

        public T GetService<T>() where T : OnlineService
        {
            return m_services.TryGetValue(typeof(T), out OnlineService service) ? (T)service : null;
        }

        private void Add(OnlineService service)
        {
            service.Registry = this;
            m_services[service.GetType()] = service;
        }
    }
}
