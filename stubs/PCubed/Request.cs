// Stand-in for the PCubed client's Request: one call to the in-process backend, with its status and response data.
using System.Collections.Generic;

namespace MelriLor.PCubed
{
    public class ResponseStatus
    {
        public Error PCubedError { get; internal set; }

        public string Description { get; internal set; }

        public override string ToString()
        {
            return string.Format("[{0} {1}: {2}]", (int)PCubedError, PCubedError, Description);
        }
    }

    public class Request
    {
        internal Request(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal bool IsDone { get; private set; }

        public bool IsSuccessful => IsDone && Status.PCubedError == Error.None;

        public ResponseStatus Status { get; } = new ResponseStatus();

        public Dictionary<string, object> ResponseData { get; } = new Dictionary<string, object>();

        internal void Fail(Error error, string description)
        {
            Status.PCubedError = error;
            Status.Description = description;
        }

        internal void Finish()
        {
            IsDone = true;
        }
    }
}
