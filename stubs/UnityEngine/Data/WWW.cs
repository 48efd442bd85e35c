// Stand-in for Unity's UnityEngine.WWW: the old request API, sent at once through a UnityWebRequest and awaited by yielding it.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_request;
        private Dictionary<string, string> m_responseHeaders;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string method = postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST;
            UploadHandler upload = postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            m_request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), upload);
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    m_request.SetRequestHeader(header.Key, header.Value);
                }
            }
            m_request.SendWebRequest();
        }

        public string url => m_request.url;

        public bool isDone => m_request.isDone;

        public float progress => m_request.downloadProgress;

        public float uploadProgress => m_request.uploadProgress;

        public override bool keepWaiting => !m_request.isDone;

        public string error
        {
            get
            {
                if (!m_request.isDone)
                {
                    return null;
                }
                if (m_request.isNetworkError)
                {
                    return m_request.error;
                }
                if (m_request.responseCode >= 400)
                {
                    return m_request.responseCode + " " + m_request.ReasonPhrase;
                }
                return null;
            }
        }

        public string text
        {
            get
            {
                if (!m_request.isDone || m_request.isNetworkError)
                {
                    return string.Empty;
                }
                return m_request.downloadHandler.text ?? string.Empty;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!m_request.isDone || m_request.isNetworkError)
                {
                    return new byte[0];
                }
                return m_request.downloadHandler.data ?? new byte[0];
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!m_request.isDone)
                {
                    return new Dictionary<string, string>();
                }
                if (m_responseHeaders == null)
                {
                    m_responseHeaders = m_request.GetResponseHeaders() ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (!m_request.isNetworkError)
                    {
                        m_responseHeaders["STATUS"] = "HTTP/1.1 " + m_request.responseCode + " " + m_request.ReasonPhrase;
                    }
                }
                return m_responseHeaders;
            }
        }

        public AssetBundle assetBundle => DownloadHandlerAssetBundle.GetContent(m_request);

        public void Dispose()
        {
            m_request.Dispose();
        }
    }
}
