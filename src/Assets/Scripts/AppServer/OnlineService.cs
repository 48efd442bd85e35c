namespace AppServer
{
    // A group of the app server's calls. Requests are made for the user signed in to PCubed.
    public abstract class OnlineService
    {
        protected RequestManager m_requestManager;
        protected MelriLor.PCubed.Services.UserService m_userService;

        public virtual void Start(RequestManager requestManager, OnlineServiceManager onlineServiceManager)
        {
            m_requestManager = requestManager;
            m_userService = onlineServiceManager.GetPCubedService<MelriLor.PCubed.Services.UserService>();
        }
    }
}
