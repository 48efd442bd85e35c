// Stand-in for the PCubed client's Service and ServiceState: the base of app-side services such as the force-upgrade handler.
namespace MelriLor.PCubed
{
    public enum ServiceState
    {
        NotStarted,
        Starting,
        Started
    }

    public abstract class Service
    {
        public abstract ServiceState GetInitialState();

        public abstract void Startup();

        public void Update()
        {
            UpdateService();
        }

        protected abstract void UpdateService();
    }
}
