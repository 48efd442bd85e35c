using System.Collections.Generic;
using System.Security.Cryptography;
using MelriLor.PCubed;
using UnityEngine;

namespace AppServer
{
    // The app server's side of the online services: makes the RequestManager, keeps the services and completes
    // their requests each frame. The game's ServerManager says which services there are.
    public abstract class BaseAppServerManager : MonoBehaviour
    {
        [SerializeField]
        private NetworkLogLevel m_logLevel = NetworkLogLevel.Basic;
        [SerializeField]
        private float m_requestTimeoutSeconds = 20f;

        private readonly IRequestErrorHandler m_errorHandler = new RequestErrorHandler();
        private readonly IResponseHandler m_responseHandler = new ResponseHandler();

        protected readonly List<OnlineService> m_services = new List<OnlineService>();
        protected RequestManager m_requestManager;

        public RequestManager RequestManager { get { return m_requestManager; } }

        public void Initialise(OnlineServiceManager onlineServiceManager)
        {
            InitialiseServices(onlineServiceManager);
        }

        public void InitialiseErrorHandler(PCubedManager pcubedManager, BaseAppServerManager serverManager)
        {
            m_errorHandler.Initialise(pcubedManager, serverManager);
        }

        public T GetService<T>() where T : OnlineService
        {
            for (int i = 0; i < m_services.Count; ++i)
            {
                if (m_services[i] is T service)
                {
                    return service;
                }
            }
            return null;
        }

        protected abstract void InitialiseServices(OnlineServiceManager onlineServiceManager);

        // Requests carry a SHA-256 digest of their body and session (the dkc-rh header) that the server can check.
        protected void CreateRequestManager()
        {
            m_requestManager = new RequestManager(new ConnectionConfig(), SHA256.Create(), SHA256.Create(), m_errorHandler, m_logLevel, m_requestTimeoutSeconds, m_responseHandler);
        }

        private void Update()
        {
            if (m_requestManager != null)
            {
                m_requestManager.UpdateRequests();
            }
        }
    }
}
