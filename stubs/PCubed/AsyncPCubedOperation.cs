// Stand-in for the PCubed client's AsyncPCubedOperation<T>: a request's result, which coroutines wait on with Wait().
using System.Collections;

namespace MelriLor.PCubed
{
    public class AsyncPCubedOperation<T>
    {
        private readonly Request m_request;
        private T m_data;

        internal AsyncPCubedOperation(Request request)
        {
            m_request = request;
        }

        public Request Request => m_request;

        public T Data => m_data;

        public bool IsDone => m_request.IsDone;

        public bool IsSuccessful => m_request.IsSuccessful;

        public IEnumerator Wait()
        {
            while (!m_request.IsDone)
            {
                yield return null;
            }
        }

        internal void Finish(T data)
        {
            m_data = data;
            m_request.Finish();
        }
    }
}
