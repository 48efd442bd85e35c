using System;
using System.Collections.Generic;
using System.Diagnostics;
using MelriLor.PCubed;

namespace AppServer
{
    public class Request
    {
        public enum Type
        {
            GET,
            POST
        }

        private readonly Dictionary<string, object> m_requestData = new Dictionary<string, object>();
        private readonly List<Action<Request>> m_completionCallbacks = new List<Action<Request>>();
        private readonly Stopwatch m_runTimer = new Stopwatch();

        // The server knows the player by the PCubed ID sent with every request made for a user.
        public Request(string url, User user, Type requestType)
        {
            URL = url;
            User = user;
            RequestType = requestType;
            RequiresSession = true;
            if (user != null && user.PCubedID != 0)
            {
                SetArgument("pcubed_id", user.PCubedID);
            }
        }

        public string URL { get; private set; }

        public Type RequestType { get; private set; }

        public User User { get; private set; }

        public bool RequiresSession { get; set; }

        public Dictionary<string, object> RequestData { get { return m_requestData; } }

        public IDictionary<string, object> ResponseData { get; private set; }

        public RequestStatus Status { get; private set; }

        public bool IsDone { get; private set; }

        public bool IsSuccessful { get { return IsDone && Status != null && Status.Error == Error.None; } }

        // Seconds on the wall clock since the request was sent: the network does not run on game time.
        public float RunTime { get { return (float)m_runTimer.Elapsed.TotalSeconds; } }

        public void SetArgument(string key, object value)
        {
            m_requestData[key] = value;
        }

        public void OnComplete(Action<Request> callback)
        {
            m_completionCallbacks.Add(callback);
        }

        public void Begin()
        {
            IsDone = false;
            Status = null;
            ResponseData = null;
            m_runTimer.Restart();
        }

        public void Complete(RequestStatus status, IDictionary<string, object> responseData)
        {
            m_runTimer.Stop();
            Status = status;
            ResponseData = responseData;
            IsDone = true;
            Action<Request>[] callbacks = m_completionCallbacks.ToArray();
            m_completionCallbacks.Clear();
            for (int i = 0; i < callbacks.Length; ++i)
            {
                callbacks[i](this);
            }
        }
    }
}
