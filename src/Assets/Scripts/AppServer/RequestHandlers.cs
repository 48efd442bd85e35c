using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;

namespace AppServer
{
    public interface IRequestErrorHandler
    {
        void Initialise(PCubedManager pcubedManager, BaseAppServerManager serverManager);

        void HandleErrors(Request request);
    }

    public interface IResponseHandler
    {
        void OnResponseReceived(Request request);
    }

    // What a failed request was about, as shown to the player.
    public class ErrorContext
    {
        public ErrorContext(string title, int code)
        {
            Title = title;
            Code = code;
        }

        public string Title { get; private set; }

        public int Code { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Title, Code);
        }
    }

    // Runs the handler registered for a failed request's error code once RequestManager has completed it.
    public abstract class BaseRequestErrorHandler : IRequestErrorHandler
    {
        private readonly Dictionary<Error, Action<Request>> m_handlers = new Dictionary<Error, Action<Request>>();

        protected PCubedManager m_pcubedManager;
        protected BaseAppServerManager m_serverManager;

        protected ErrorContext DefaultServerErrorContext { get; private set; }

        public virtual void Initialise(PCubedManager pcubedManager, BaseAppServerManager serverManager)
        {
            m_pcubedManager = pcubedManager;
            m_serverManager = serverManager;
        }

        public void HandleErrors(Request request)
        {
            Action<Request> handler;
            if (!request.IsSuccessful && request.Status != null && m_handlers.TryGetValue(request.Status.Error, out handler))
            {
                handler(request);
            }
        }

        protected void AddErrorHandler(Error error, Action<Request> handler)
        {
            m_handlers[error] = handler;
        }

        protected void SetDefaultServerErrorContext(string title, int code)
        {
            DefaultServerErrorContext = new ErrorContext(title, code);
        }

        protected void LogServerError(string message, int code)
        {
            Log.Error("<color=#83b2d9>[Server]</color> {0} Error {1}, context: {2}", message, code, DefaultServerErrorContext);
        }
    }
}

namespace MelriLor.PCubed
{
    // Hands the data of every reply to RouteResponseData once its request has completed.
    public abstract class BaseResponseHandler : global::AppServer.IResponseHandler
    {
        public void OnResponseReceived(global::AppServer.Request request)
        {
            request.OnComplete(Route);
        }

        private void Route(global::AppServer.Request request)
        {
            if (request.ResponseData != null)
            {
                RouteResponseData(request.ResponseData);
            }
        }

        protected abstract void RouteResponseData(IDictionary<string, object> responseData);
    }
}
