// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through one shared HttpClient, run on the thread pool.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private CancellationTokenSource m_cancel;
        private UnityWebRequestAsyncOperation m_operation;
        private volatile Response m_response;
        private volatile bool m_aborted;
        private Action m_poll;

        private sealed class Response
        {
            public Result Result;
            public long Code;
            public string Reason;
            public string Error;
            public Dictionary<string, string> Headers;
        }

        public UnityWebRequest()
            : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url)
            : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public string method { get; set; }

        public int timeout { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isModifiable => m_operation == null;

        public bool isDone => m_response != null;

        public Result result => m_response?.Result ?? Result.InProgress;

        public bool isNetworkError => result == Result.ConnectionError;

        public string error => m_response?.Error;

        public long responseCode => m_response?.Code ?? 0;

        public float downloadProgress => isDone ? 1f : 0f;

        public float uploadProgress => isDone ? 1f : 0f;

        internal string ReasonPhrase => m_response?.Reason ?? string.Empty;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            return Post(uri, postData, "application/x-www-form-urlencoded", true);
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            return Post(uri, postData, contentType, false);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            return request;
        }

        private static UnityWebRequest Post(string uri, string postData, string contentType, bool escape)
        {
            string body = escape ? WebUtility.UrlEncode(postData ?? string.Empty) : postData ?? string.Empty;
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = contentType };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            }
            if (!isModifiable)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            }
            m_requestHeaders[name] = value ?? string.Empty;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            Dictionary<string, string> headers = m_response?.Headers;
            return headers == null ? null : new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            }
            m_operation = new UnityWebRequestAsyncOperation(this);
            m_cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            string target = url;
            string verb = string.IsNullOrEmpty(method) ? kHttpVerbGET : method;
            var headers = new Dictionary<string, string>(m_requestHeaders, StringComparer.OrdinalIgnoreCase);
            byte[] body = uploadHandler?.data;
            string contentType = uploadHandler?.contentType;
            DownloadHandler download = downloadHandler;
            CancellationToken token = m_cancel.Token;
            Engine.TrackRequest(Task.Run(() => Run(target, verb, headers, body, contentType, download, token)));
            m_poll = PollOnMainThread;
            Engine.PendingLoads.Add(m_poll);
            return m_operation;
        }

        public void Abort()
        {
            if (m_operation != null && m_response == null)
            {
                m_aborted = true;
                m_cancel.Cancel();
            }
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose)
            {
                downloadHandler?.Dispose();
            }
            if (disposeUploadHandlerOnDispose)
            {
                uploadHandler?.Dispose();
            }
        }

        private void PollOnMainThread()
        {
            if (m_response != null)
            {
                m_operation.Complete();
            }
            else
            {
                Engine.PendingLoads.Add(m_poll);
            }
        }

        private async Task Run(string target, string verb, Dictionary<string, string> headers, byte[] body, string contentType, DownloadHandler download, CancellationToken token)
        {
            var response = new Response { Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            try
            {
                if (string.IsNullOrEmpty(target))
                {
                    throw new InvalidOperationException("URL is empty");
                }
                var uri = new Uri(target, UriKind.Absolute);
                if (uri.IsFile)
                {
                    download?.Receive(await File.ReadAllBytesAsync(uri.LocalPath, token).ConfigureAwait(false), null);
                    response.Code = 200;
                    response.Result = Result.Success;
                }
                else
                {
                    await Send(uri, verb, headers, body, contentType, download, response, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                response.Result = Result.ConnectionError;
                response.Error = m_aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception ex)
            {
                response.Result = Result.ConnectionError;
                response.Error = ex is FileNotFoundException || ex is DirectoryNotFoundException ? "Cannot connect to destination host" : ex.Message;
            }
            m_response = response;
        }

        private static async Task Send(Uri uri, string verb, Dictionary<string, string> headers, byte[] body, string contentType, DownloadHandler download, Response response, CancellationToken token)
        {
            using (var request = new HttpRequestMessage(new HttpMethod(verb), uri))
            {
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                }
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (HttpResponseMessage message = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    foreach (KeyValuePair<string, IEnumerable<string>> header in message.Headers)
                    {
                        response.Headers[header.Key] = string.Join(", ", header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in message.Content.Headers)
                    {
                        response.Headers[header.Key] = string.Join(", ", header.Value);
                    }
                    byte[] data = await message.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    download?.Receive(data, message.Content.Headers.ContentType?.CharSet);
                    response.Code = (int)message.StatusCode;
                    response.Reason = string.IsNullOrEmpty(message.ReasonPhrase) ? StatusText(response.Code) : message.ReasonPhrase;
                    if (response.Code >= 400)
                    {
                        response.Result = Result.ProtocolError;
                        response.Error = "HTTP/1.1 " + response.Code + " " + response.Reason;
                    }
                    else
                    {
                        response.Result = Result.Success;
                    }
                }
            }
        }

        internal static string StatusText(long code)
        {
            switch (code)
            {
                case 200: return "OK";
                case 201: return "Created";
                case 204: return "No Content";
                case 304: return "Not Modified";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 408: return "Request Timeout";
                case 409: return "Conflict";
                case 410: return "Gone";
                case 413: return "Payload Too Large";
                case 429: return "Too Many Requests";
                case 500: return "Internal Server Error";
                case 501: return "Not Implemented";
                case 502: return "Bad Gateway";
                case 503: return "Service Unavailable";
                case 504: return "Gateway Timeout";
                default: return "Unknown";
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }
}
