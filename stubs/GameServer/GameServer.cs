// Stand-in for the game's app server: answers the client's endpoints on 127.0.0.1 from its own small state, and the
// PCubed stand-in's /pcubed/messages: the messages this server sends a user through PCubed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    // Start it before the game connects and point the client's GAME_SERVER_URL setting at the URL it returns.
    public static class GameServer
    {
        private static readonly object s_lock = new object();
        private static HttpListener s_listener;

        public static string Url { get; private set; }

        // Listens on http://127.0.0.1:port/ (port 0 picks a free one) and returns that URL without the slash.
        // With a data folder the state is kept in gameserver.json there between runs.
        public static string Start(int port, string dataFolder = null)
        {
            lock (s_lock)
            {
                Stop();
                if (port == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                GameServerState state = new GameServerState(dataFolder);
                s_listener = listener;
                Url = "http://127.0.0.1:" + port;
                Task.Run(() => Listen(listener, state));
                return Url;
            }
        }

        public static void Stop()
        {
            lock (s_lock)
            {
                if (s_listener != null)
                {
                    s_listener.Close();
                    s_listener = null;
                    Url = null;
                }
            }
        }

        private static async Task Listen(HttpListener listener, GameServerState state)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context, state));
            }
        }

        // Replies are JSON objects; failures are {"error": {"code", "message"}} with an HTTP error status.
        private static void Answer(HttpListenerContext context, GameServerState state)
        {
            int status = 200;
            JsonObject reply;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string path = context.Request.Url.AbsolutePath;
                string hash = context.Request.Headers["dkc-rh"];
                string session = context.Request.Headers["session-id"] ?? string.Empty;
                JsonObject args = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject;
                if (args == null)
                {
                    status = 400;
                    reply = Error("the body is not a JSON object");
                }
                else if (context.Request.HttpMethod == "POST" && hash != null && hash != Digest(body + session))
                {
                    status = 403;
                    reply = Error("the dkc-rh hash does not match the request");
                }
                else if ((reply = path.StartsWith("/dkc/") ? state.Answer(path.Substring(4), args) : path.StartsWith("/pcubed/") ? state.Answer(path, args) : null) == null)
                {
                    status = 404;
                    reply = Error("no endpoint " + path);
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reply = Error(ex.Message);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
            }
        }

        // The client's request hash: SHA-256 of the body followed by the session ID, in lower-case hex.
        private static string Digest(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static JsonObject Error(string message)
        {
            return new JsonObject { ["error"] = new JsonObject { ["code"] = -1, ["message"] = message } };
        }
    }
}
