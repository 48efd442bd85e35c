using System;

namespace AppServer
{
    public enum NetworkLogLevel
    {
        Off,
        Basic,
        Informational,
        Full
    }

    // Where the app server is: the GAME_SERVER_URL setting, else the local server on GAME_SERVER_PORT (default 8765).
    public class ConnectionConfig
    {
        public const int DefaultPort = 8765;

        public ConnectionConfig()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                int port;
                if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
                {
                    port = DefaultPort;
                }
                url = "http://127.0.0.1:" + port;
            }
            ServerURL = url.TrimEnd('/');
        }

        public string ServerURL { get; private set; }
    }
}
