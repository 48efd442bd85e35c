// Stand-in for the PCubed client's ConnectionConfig: where PCubed is reached; here the backend runs in-process.
namespace MelriLor.PCubed.Configuration
{
    public class ConnectionConfig
    {
        public ConnectionConfig(string serverURL)
        {
            ServerURL = serverURL;
        }

        public string ServerURL { get; }
    }
}
