// Stand-in for the PCubed client's RemoteConfigResource: one remote config file, its key/value settings (a JSON object's members) and its downloaded payload.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.Networking;

namespace MelriLor.PCubed.Services
{
    public class RemoteConfigResource
    {
        public enum PayloadState
        {
            NotLoaded,
            Downloaded
        }

        private sealed class PayloadHandler : DownloadHandler
        {
            private readonly byte[] m_bytes;

            public PayloadHandler(byte[] bytes)
            {
                m_bytes = bytes;
            }

            protected override byte[] GetData()
            {
                return m_bytes;
            }
        }

        internal RemoteConfigResource(string name, string text)
        {
            Name = name;
            try
            {
                using (JsonDocument json = JsonDocument.Parse(text))
                {
                    if (json.RootElement.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty member in json.RootElement.EnumerateObject())
                        {
                            ResourceData[member.Name] = member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.GetRawText();
                        }
                    }
                }
            }
            catch (JsonException)
            {
            }
        }

        public string Name { get; }

        public Dictionary<string, string> ResourceData { get; } = new Dictionary<string, string>();

        public UnityWebRequest Payload { get; private set; }

        public PayloadState PayloadLoadedState => Payload != null ? PayloadState.Downloaded : PayloadState.NotLoaded;

        public void UnloadPayload()
        {
            Payload?.Dispose();
            Payload = null;
        }

        internal void SetPayload(byte[] bytes)
        {
            Payload = new UnityWebRequest("Resources/RemoteConfig/" + Name) { downloadHandler = new PayloadHandler(bytes) };
        }
    }
}
