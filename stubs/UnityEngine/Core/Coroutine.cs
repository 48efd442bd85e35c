// Stand-in for Unity's coroutines and yield instructions, run on the engine's fixed-step frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour m_owner;
        private int m_lastStepFrame = -1;
        private float m_resumeAt;
        private bool m_realtime;
        private bool m_endOfFrame;
        private object m_waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool IsDone { get; private set; }

        internal bool WaitsForEndOfFrame => m_endOfFrame;

        internal bool Runs(IEnumerator routine)
        {
            return m_stack.Contains(routine);
        }

        internal void Stop()
        {
            IsDone = true;
            m_owner.m_coroutines.Remove(this);
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (IsDone || m_lastStepFrame == Time.frameCount || endOfFrame != m_endOfFrame)
            {
                return false;
            }
            if (m_waitFor is Coroutine other)
            {
                return other.IsDone;
            }
            if (m_waitFor is AsyncOperation op)
            {
                return op.isDone;
            }
            return (m_realtime ? Time.realtimeSinceStartup : Time.time) >= m_resumeAt;
        }

        internal void Step()
        {
            m_lastStepFrame = Time.frameCount;
            m_waitFor = null;
            m_endOfFrame = false;
            m_resumeAt = 0f;
            m_realtime = false;
            while (!IsDone)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (IsDone)
                {
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case WaitForSeconds wait:
                        m_resumeAt = Time.time + wait.m_Seconds;
                        return;
                    case WaitForSecondsRealtime wait:
                        m_realtime = true;
                        m_resumeAt = Time.realtimeSinceStartup + wait.waitTime;
                        return;
                    case WaitForEndOfFrame _:
                        m_endOfFrame = true;
                        return;
                    case Coroutine other:
                        m_waitFor = other;
                        return;
                    case AsyncOperation op:
                        m_waitFor = op;
                        return;
                    case IEnumerator nested:
                        m_stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting => false;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting => m_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;

        public bool isDone => m_isDone;

        public float progress => m_isDone ? 1f : 0f;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_isDone = true;
            completed?.Invoke(this);
        }
    }
}
