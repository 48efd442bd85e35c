using System;
using System.Collections;
using DKC.Online;
using MelriLor.Core;
using UnityEngine;

namespace AppServer
{
    // A request in flight that coroutines wait on: yield it, or Wait() for it. Waiting again on a request that
    // has failed sends it again, which is how AutoRetryRequestHandler retries.
    public class BasicAsyncOperation : CustomYieldInstruction
    {
        private readonly RequestManager m_requestManager;
        private readonly Request m_request;
        private bool m_waited;

        public BasicAsyncOperation(RequestManager requestManager, Request request)
        {
            m_requestManager = requestManager;
            m_request = request;
            m_request.OnComplete(OnRequestCompleted);
        }

        public Request Request { get { return m_request; } }

        public RequestStatus Status { get { return m_request.Status; } }

        public bool IsDone { get { return m_request.IsDone; } }

        public bool IsSuccessful { get { return m_request.IsSuccessful; } }

        public override bool keepWaiting { get { return !m_request.IsDone; } }

        public IEnumerator Wait()
        {
            if (m_waited && m_request.IsDone && !m_request.IsSuccessful)
            {
                m_request.OnComplete(OnRequestCompleted);
                m_requestManager.SendRequest(m_request);
            }
            m_waited = true;
            while (!m_request.IsDone)
            {
                yield return null;
            }
        }

        public IEnumerator RetryableWait(bool showPopup)
        {
            AutoRetryRequestHandler handler = new AutoRetryRequestHandler(this);
            handler.Configure(true, true, true, showPopup, null);
            return handler.Run();
        }

        protected virtual void OnRequestCompleted(Request request)
        {
        }
    }

    public class AsyncOperation<T> : BasicAsyncOperation
    {
        private readonly Func<Request, T> m_parser;
        private T m_data;

        public AsyncOperation(RequestManager requestManager, Request request, Func<Request, T> parser)
            : base(requestManager, request)
        {
            m_parser = parser;
        }

        public T Data { get { return m_data; } }

        protected override void OnRequestCompleted(Request request)
        {
            try
            {
                m_data = m_parser(request);
            }
            catch (Exception e)
            {
                m_data = default(T);
                Log.Error("<color=#83b2d9>[Server]</color> Could not read the reply to {0}: {1}", request.URL, e);
            }
        }
    }
}
