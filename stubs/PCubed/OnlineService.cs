// Stand-in for the PCubed client's OnlineService: the base of every service, which answers calls from the in-process backend.
using System;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.PCubed
{
    public abstract class OnlineService
    {
        internal ServiceRegistry Registry { get; set; }

        internal User SignedInUser
        {
            get
            {
                UserService users = Registry.GetService<UserService>();
                return users.IsCurrentUserAuthenticated ? users.CurrentUser : null;
            }
        }

        // Answers a call on a later frame, as a server round trip would: fails with TimeOut while PCubed is not connected.
        internal AsyncPCubedOperation<T> Send<T>(string name, Func<Request, T> answer, Func<Request, T> unanswered = null, Action<AsyncPCubedOperation<T>> finished = null)
        {
            var request = new Request(name);
            var operation = new AsyncPCubedOperation<T>(request);
            ServiceRegistry registry = Registry;
            PCubedRunner.Later(() =>
            {
                T data = default(T);
                bool answered = false;
                if (!registry.IsConnected)
                {
                    request.Fail(Error.TimeOut, "PCubed is not connected");
                }
                else
                {
                    try
                    {
                        data = answer(request);
                        answered = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        request.Fail(Error.UnknownError, ex.Message);
                    }
                }
                operation.Finish(answered || unanswered == null ? data : unanswered(request));
                finished?.Invoke(operation);
            });
            return operation;
        }

        // Answers a call that needs a signed-in user: fails with InvalidSession without one.
        internal AsyncPCubedOperation<T> SendAsUser<T>(string name, Func<Request, User, T> answer, Action<AsyncPCubedOperation<T>> finished = null)
        {
            return Send(name, r =>
            {
                User user = SignedInUser;
                if (user == null)
                {
                    r.Fail(Error.InvalidSession, "No user is logged in");
                    return default(T);
                }
                return answer(r, user);
            }, null, finished);
        }
    }
}
