using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using MelriLor.Core;
using UnityEngine;
using KVS = MelriLor.Core.Storage.KeyValueStorage;
using Fabric.Crashlytics;

namespace AppServer
{
	public class RequestManager
	{
		public NetworkLogLevel LogLevel { get; set; }

		public bool IsReady { get { return true; } }

		/// <summary>
		/// Seconds of request run time after which an unfinished request is completed as TimeOut.
		/// </summary>
		public float RequestTimeout { get; set; }

		private const string STATUS_HEADER_KEY = "STATUS";

		private const string ACCEPT_LANGUAGE_HEADER_KEY = "Accept-Language";
		private ConnectionConfig m_connectionConfig;

		private IRequestErrorHandler m_errorHandler;
		private IResponseHandler m_responseHandler;

		/// <summary>
		/// Cryptographic source for the per-request nonce.
		/// </summary>
		private RandomNumberGenerator m_random = RandomNumberGenerator.Create();
		/// <summary>
		/// Separate hashers for POST and GET; CreateRequestHash picks one by request type.
		/// </summary>
		private HashAlgorithm m_postHasher;
		private HashAlgorithm m_getHasher;

		/// <summary>
		/// Built once in the constructor, so each UpdateRequests call passes the same delegate to
		/// RemoveAll.
		/// </summary>
		private Predicate<KeyValuePair<Request, WWW>> m_completionCheckAndProcessPredicate;
		private List<KeyValuePair<Request, WWW>> m_activeRequests = new List<KeyValuePair<Request, WWW>>();
		/// <summary>
		/// Base headers copied into every request. SetSessionHeaders and SetLanguageAcceptHeader
		/// change them in place, so their values persist until replaced or removed.
		/// </summary>
		private static Dictionary<string, string> s_headers = new Dictionary<string, string>()
		{
			{ "content-type", "application/json" }
		};

		public RequestManager(ConnectionConfig config, HashAlgorithm postHashingAlgo, HashAlgorithm getHashingAlgo, IRequestErrorHandler errorHandler, NetworkLogLevel logLevel, float requestTimeout, IResponseHandler responseHandler)
		{
			LogLevel = logLevel;
			m_connectionConfig = config;
			m_errorHandler = errorHandler;
			m_responseHandler = responseHandler;
			m_completionCheckAndProcessPredicate = new Predicate<KeyValuePair<Request, WWW>>(ProcessPossiblyCompletedResponse);
			RequestTimeout = requestTimeout;
			m_postHasher = postHashingAlgo;
			m_getHasher = getHashingAlgo;
		}

		public void SendRequest(Request r)
		{
			// Check to see if there's a version.
			float versionNumber = 0f;
			// A version is sent only if the whole string parses as a float. For example, "1.5"
			// adds 1.5, while "1.5.2" fails to parse and adds nothing.
			if (float.TryParse(Application.version, out versionNumber))
			{
				r.SetArgument("version", versionNumber);
			}
			SetSessionHeaders(r);

			// Stick the nonce in the header.
			var headers = new Dictionary<string, string>(s_headers);
			// The shared headers are copied first so per-request entries such as the nonce and
			// hash do not leak into later requests. GET requests carry the nonce in a header,
			// while POST requests put it in the body, where it becomes part of the hashed JSON.
			if (r.RequestType == Request.Type.GET)
			{
				headers["dkc-n"] = CreateRandomNonce(32);
			}
			else
			{
				r.SetArgument("dkc-n", CreateRandomNonce(32));
			}

			Dictionary<string, object> dict = BuildRequestDataDict(r);

			string bodyString = string.Empty;
			// Every path is prefixed with the server URL and "/dkc"; the paths used by UserService
			// begin with a slash.
			string requestURL = m_connectionConfig.ServerURL + "/dkc" + r.URL;

			WWW wwwRequest = null;
			string getParamString = string.Empty;

			switch (r.RequestType)
			{
			case Request.Type.POST:
				bodyString = JSON.Serialise(dict, false, true);
				// The hash covers the exact serialised body that is sent, so the body must not
				// change after this point.
				headers["dkc-rh"] = CreateRequestHash(bodyString, headers, r.RequestType);
				byte[] jsonBytes = Encoding.UTF8.GetBytes(bodyString);
				wwwRequest = new WWW(requestURL, jsonBytes, headers);
				break;
			case Request.Type.GET:
				// For GET, the full URL with its query string is hashed in place of a body.
				getParamString = string.Format(requestURL + "?{0}", BuildQueryString(dict));
				headers["dkc-rh"] = CreateRequestHash(getParamString, headers, r.RequestType);
				wwwRequest = new WWW(getParamString, null, headers);
				break;
			}

			// From here the request stays in the active list until UpdateRequests completes it.
			m_activeRequests.Add(new KeyValuePair<Request, WWW>(r, wwwRequest));
			r.Begin();
			// Only POST requests have a body, so at Informational level or above they log it. All
			// other cases log getParamString, which is empty for POST.
			if (LogLevel >= NetworkLogLevel.Informational && !string.IsNullOrEmpty(bodyString))
			{
				Log.Info("<color=#83b2d9>>> [Server] Request</color>: {0}, \"{1}\", JSON body: \n{2}", r.RequestType.ToString(), requestURL, bodyString);
			}
			else if (LogLevel > NetworkLogLevel.Off)
			{
				Log.Info("<color=#83b2d9>>> [Server] Request</color>: {0}, \"{1}\"", r.RequestType.ToString(), getParamString);
			}
		}

		public void UpdateRequests()
		{
			// Each finished or timed-out request is completed and removed in this single pass. A
			// request stays queued until its predicate returns true.
			m_activeRequests.RemoveAll(m_completionCheckAndProcessPredicate);
		}

		//attach headers which need to be kept consistent throughout a single "visit"
		private void SetSessionHeaders(Request r)
		{
			// Only requests that need a session change the shared headers. If such a request's
			// user has no session id, any earlier session-id header is removed rather than sent
			// stale. Other requests send whatever session-id the last session request left.
			if (r.RequiresSession)
			{
				if (r.User == null)
				{
					Log.Error("<color=#83b2d9>[Server]</color> A request has been created with no user, but requires session is set to True. This request will likely fail");
					return;
				}

				if (string.IsNullOrEmpty(r.User.SessionID))
				{
					if (s_headers.ContainsKey("session-id"))
					{
						s_headers.Remove("session-id");
					}
				}
				else
				{
					s_headers["session-id"] = r.User.SessionID;
				}
			}
		}

		/// <summary>
		/// A null or empty value removes the Accept-Language header; any other value sets it for
		/// all later requests.
		/// </summary>
		public void SetLanguageAcceptHeader(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				if (s_headers.ContainsKey(ACCEPT_LANGUAGE_HEADER_KEY))
				{
					s_headers.Remove(ACCEPT_LANGUAGE_HEADER_KEY);
				}
			}
			else
			{
				s_headers[ACCEPT_LANGUAGE_HEADER_KEY] = content;
			}
		}

		/// <summary>
		/// Joins key=value pairs with '&amp;', using each value's ToString. For example, {a:1, b:x}
		/// gives "a=1&amp;b=x".
		/// </summary>
		private string BuildQueryString(Dictionary<string, object> dict)
		{
			List<string> components = new List<string>();
			foreach (KeyValuePair<string, object> element in dict)
			{
				components.Add(element.Key+ '=' + element.Value);
			}
			return string.Join("&", components.ToArray());
		}

		/// <summary>
		/// Copies the request's arguments, so the version and nonce set earlier are included.
		/// </summary>
		private Dictionary<string, object> BuildRequestDataDict(Request r)
		{
			return new Dictionary<string, object>(r.RequestData);
		}

		/// <summary>
		/// Reading a WWW's error or text can throw. Both helpers log the exception and return null
		/// so response processing carries on.
		/// </summary>
		private static string SafeGetError(WWW www)
		{
			string error = null;
			try
			{
				error = www.error;
			}
			catch (Exception e)
			{
				DKCLog.Exception(e);
			}
			return error;
		}

		private static string SafeGetText(WWW www)
		{
			string text = null;
			try
			{
				text = www.text;
			}
			catch (Exception e)
			{
				DKCLog.Exception(e);
			}
			return text;
		}

		/// <summary>
		/// Predicate for RemoveAll. Once a request has finished or run longer than RequestTimeout,
		/// it builds the status, completes the request, notifies the handlers and returns true;
		/// otherwise it returns false to keep the request queued. A non-empty WWW error counts as
		/// finished even while isDone is false, and a timeout is reported only when the transfer
		/// has not finished.
		/// </summary>
		private bool ProcessPossiblyCompletedResponse(KeyValuePair<Request, WWW> kvp)
		{
			Request response = kvp.Key;
			WWW wwwResult = kvp.Value;

			string error = SafeGetError(wwwResult);
			string json = string.Empty;
			bool isError = !string.IsNullOrEmpty(error);
			bool isRequestCompleted = wwwResult.isDone || isError;
			bool isTimedOut = response.RunTime > RequestTimeout;

			if (isRequestCompleted || isTimedOut)
			{
				IDictionary<string,object> responseData = null;
				RequestStatus status = null;

				if (!isRequestCompleted && isTimedOut)
				{
					// Request timed out.
					status = new RequestStatus(Error.TimeOut, "SERVER_TIME_OUT");
				}
				else if (!isError)
				{
					// Request completed.
					json = SafeGetText(wwwResult);
					try
					{
						// A body that is not a JSON object gives null and is reported as
						// UnknownError, while a top-level "error" object becomes the status.
						responseData = JSON.Deserialise(json) as IDictionary<string, object>;
					}
					catch (Exception e)
					{
						responseData = null;
						Crashlytics.RecordCustomException("RequestManagerException", string.Format("{0}, {1}", e.Message, response.URL), e.StackTrace);
						Crashlytics.Log("RequestManagerException: " + json);
					}
					if(responseData == null)
					{
						status = new RequestStatus(Error.UnknownError, "Failed deserialise WWW.error");
					}
					else if(responseData.ContainsKey("error"))
					{
						status = new RequestStatus(responseData["error"] as IDictionary<string, object>);
					}
					else
					{
						status = new RequestStatus(Error.None, string.Empty);
					}
				}
				else
				{
					// Error hit. We're assuming this is a connection error,
					// but it could come from another source like a WebGL parse.
					json = SafeGetText(wwwResult);
					if (!string.IsNullOrEmpty(json))
					{
						// Parameter errors come back as a standard response with an error object.
						// The HTML is just a crash dump that we want to ignore.
						if (wwwResult.text.Contains("<!DOCTYPE HTML"))
						{
							isError = true;
							// Handle response errors.
							Dictionary<string, object> errorDict = new Dictionary<string, object>();
							// The WWW error string must begin with a three-digit HTTP code and a
							// space. For example, "500 Internal Server Error" gives code 500 and,
							// when the page has a title, a message of "HTTP Internal Server Error,
							// " followed by the title text.
							errorDict.Add("code", Convert.ToInt32(error.Substring(0, 3)));
							if (json.Contains("<title>"))
							{
								int titleStart = json.IndexOf("<title>", 0) + "<title>".Length;
								int titleEnd = json.IndexOf("</title>", 0);
								errorDict.Add("message", "HTTP " + error.Substring(4) + ", " + json.Substring(titleStart, titleEnd - titleStart) + ". (May be caused by an unhandled server exception)");
							}
							else
							{
								errorDict.Add("message", "HTTP " + error.Substring(4));
							}
							status = new RequestStatus(errorDict);
						}
						else if (json.Contains("<html>"))
						{
							// Lowercase <html> pages carry no parsed HTTP code, so code -1 is
							// used, and the message is taken from the title only if one is
							// present.
							isError = true;
							Dictionary<string, object> errorDict = new Dictionary<string, object>();
							errorDict.Add("code", -1);
							if (json.Contains("<title>"))
							{
								int titleStart = json.IndexOf("<title>", 0) + "<title>".Length;
								int titleEnd = json.IndexOf("</title>", 0);
								errorDict.Add("message", "HTTP " + json.Substring(titleStart, titleEnd - titleStart));
							}
							status = new RequestStatus(errorDict);
						}
						else
						{
							// Handle parameter errors.
							try
							{
								responseData = JSON.Deserialise(json) as IDictionary<string, object>;
							}
							catch (Exception e)
							{
								responseData = null;
								DKCLog.Exception(e);
							}
							if (responseData == null)
							{
								// Without a JSON error object, fall back to the raw WWW error text
								// as an UnknownError.
								status = new RequestStatus(error);
							}
							else if(responseData.ContainsKey("error"))
							{
								status = new RequestStatus(responseData["error"] as IDictionary<string, object>);
							}
							else
							{
								status = new RequestStatus(error);
							}
						}
					}
					else
					{
						// Unknown error (bad connection or we've referenced a web service improperly).
						status = new RequestStatus(error);
					}
				}

				string statusHeader;
				// The STATUS header is applied only to successful transfers. For example,
				// "HTTP/1.1 404 Not Found" sets HttpStatusCode to 404 and turns an Error of None
				// into UnknownError.
				if (isRequestCompleted && !isError && wwwResult.responseHeaders.TryGetValue(STATUS_HEADER_KEY, out statusHeader))
				{
					status.SetStatusFromHeader(statusHeader);
				}

				if (LogLevel > NetworkLogLevel.Off)
				{
					Log.Info("<color=#83b2d9><< [Server] Response</color>: \"{0} {1}\" Status: {2} - Time: {3}", response.RequestType.ToString(), wwwResult.url, status.HttpStatusCode, response.RunTime);
					if (isRequestCompleted && isError)
					{
						Log.Error(string.Format("<color=#83b2d9><< [Server] Request</color>: {0} Error: {1}", response.URL, status));
					}
					if (isRequestCompleted && LogLevel == NetworkLogLevel.Full && !isError)
					{
						Log.Info(string.Format("<color=#83b2d9><< [Server] Request</color>: {0} JSON Response: \n{1}", response.URL, json));
					}
				}

				// The response handler sees the request before Complete stores the status and
				// data. The error handler sees it afterwards, so only the error handler can
				// inspect the final result.
				m_responseHandler.OnResponseReceived(response);

				response.Complete(status, responseData);

				if (m_errorHandler != null)
				{
					// Give the top layer an opportunity to handle
					// any error before considering the response
					// resolved.
					m_errorHandler.HandleErrors(response);
				}

				// Don't leave any time-outs laying around.
				if(!isRequestCompleted && isTimedOut)
				{
					// Disposing the WWW aborts the unfinished transfer; completed ones are simply
					// dropped from the list.
					wwwResult.Dispose();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each byte becomes two hex digits, and the whole string is lowercased at the end; a
		/// length of 32 yields 64 characters.
		/// </summary>
		private string CreateRandomNonce(int length)
		{
			byte[] randomBytes = new byte[length];
			m_random.GetBytes(randomBytes);
			string nonce = string.Empty;
			for (int i = 0; i < length; ++i)
			{
				nonce += string.Format("{0:X2}", randomBytes[i]);
			}
			return nonce.ToLower();
		}

		/// <summary>
		/// Hashes, as UTF-8, the body followed by the session-id header and the "cf-n" header,
		/// treating a missing header as empty. Returns the digest as lowercase hex, two characters
		/// per byte; for example, a 32-byte hash gives a 64-character string.
		/// </summary>
		private string CreateRequestHash(string body, Dictionary<string, string> headers, Request.Type requestType)
		{
			string nonce;
			if(!headers.TryGetValue("cf-n", out nonce))
			{
				nonce = string.Empty;
			}

			string sessionID;
			if(!headers.TryGetValue("session-id", out sessionID))
			{
				sessionID = string.Empty;
			}

			string source = body + sessionID + nonce;

			byte[] sourceBytes = Encoding.UTF8.GetBytes(source);
			HashAlgorithm hasher = (requestType == Request.Type.GET) ? m_getHasher : m_postHasher;
			byte[] hashBytes = hasher.ComputeHash(sourceBytes);

			string digest = string.Empty;
			for (int i = 0; i < hashBytes.Length; ++i)
			{
				digest += string.Format("{0:X2}", hashBytes[i]);
			}
			return digest.ToLower();
		}

	}
}
