using System.Collections.Generic;
using MelriLor.PCubed;

namespace MelriLor.Core
{
    /// <summary>
    /// The framework's side of the application: the app-side services (such as the force-upgrade handler) it holds.
    /// </summary>
    public sealed class App
    {
        public sealed class ServiceCollection
        {
            private readonly List<Service> m_services = new List<Service>();

            // Registers a service, in place of one of the same type (a new boot registers its own)
            public void Add(Service service)
            {
                m_services.RemoveAll(s => s.GetType() == service.GetType());
                m_services.Add(service);
            }

            // The service of the given type, or null when the app holds none
            public T Get<T>() where T : Service
            {
                for (int i = 0; i < m_services.Count; i++)
                {
                    T service = m_services[i] as T;
                    if (service != null)
                    {
                        return service;
                    }
                }
                return null;
            }
        }

        private static readonly App s_instance = new App();

        private readonly ServiceCollection m_services = new ServiceCollection();

        public static App Instance
        {
            get { return s_instance; }
        }

        public ServiceCollection Services
        {
            get { return m_services; }
        }
    }
}
