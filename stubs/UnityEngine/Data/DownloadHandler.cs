// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and UploadHandler: the bodies a UnityWebRequest sends and receives.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private volatile byte[] m_data;
        private volatile string m_charset;
        private volatile bool m_isDone;
        private string m_text;

        public byte[] data => GetData();

        public string text => GetText();

        public bool isDone => m_isDone;

        public string error => null;

        protected virtual byte[] GetData()
        {
            return m_data;
        }

        protected virtual string GetText()
        {
            byte[] bytes = m_data;
            if (bytes == null)
            {
                return null;
            }
            if (m_text == null)
            {
                Encoding encoding = Encoding.UTF8;
                try
                {
                    encoding = string.IsNullOrEmpty(m_charset) ? Encoding.UTF8 : Encoding.GetEncoding(m_charset.Trim('"'));
                }
                catch (ArgumentException)
                {
                }
                m_text = encoding is UTF8Encoding ? TextAsset.Decode(bytes) : encoding.GetString(bytes);
            }
            return m_text;
        }

        internal void Receive(byte[] bytes, string charset)
        {
            m_charset = charset;
            m_data = bytes;
            m_isDone = true;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www)
        {
            return www.downloadHandler?.text;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_bundle;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        public DownloadHandlerAssetBundle(string url, uint version, uint crc)
        {
        }

        public AssetBundle assetBundle
        {
            get
            {
                byte[] bytes = data;
                if (m_bundle == null && bytes != null && bytes.Length > 0)
                {
                    m_bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return m_bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null)
            {
                throw new ArgumentNullException(nameof(www));
            }
            if (www.downloadHandler is DownloadHandlerAssetBundle handler)
            {
                return handler.assetBundle;
            }
            byte[] bytes = www.downloadHandler?.data;
            return bytes == null || bytes.Length == 0 ? null : AssetBundle.LoadFromMemory(bytes);
        }
    }

    public class UploadHandler : IDisposable
    {
        private readonly byte[] m_data;

        internal UploadHandler(byte[] data)
        {
            m_data = data ?? Array.Empty<byte>();
        }

        public byte[] data => m_data;

        public string contentType { get; set; }

        public float progress => 0f;

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
            : base(data)
        {
        }
    }
}
