// Stand-in for the Unity engine: coroutines, yield instructions and Invoke timers, run on the simulated clock.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal readonly IEnumerator m_root;
        internal readonly string m_methodName;
        internal bool m_done;
        internal float m_resumeAt;
        internal bool m_endOfFrame;
        internal object m_waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_root = routine;
            m_methodName = methodName;
            m_stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        private static readonly List<InvokeTimer> s_invokes = new List<InvokeTimer>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_running.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine until its next wait.</summary>
        private static void Step(Coroutine c)
        {
            c.m_waitingOn = null;
            c.m_endOfFrame = false;
            c.m_resumeAt = 0f;
            while (!c.m_done)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_done)
                {
                    return;
                }
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0)
                    {
                        Finish(c);
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case WaitForSeconds wait:
                        c.m_resumeAt = Time.time + wait.m_seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_endOfFrame = true;
                        return;
                    case Coroutine other:
                        c.m_waitingOn = other;
                        return;
                    case CustomYieldInstruction custom:
                        c.m_waitingOn = custom;
                        return;
                    case IEnumerator nested:
                        c.m_stack.Push(nested);
                        continue;
                    // Any other yielded value, null included, resumes after the next frame's
                    // Update; Unity also waits one frame for null, but waits for some other
                    // yields, such as an AsyncOperation, until they are done.
                    default:
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_running.Remove(c);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_endOfFrame != endOfFrame)
            {
                return false;
            }
            if (c.m_waitingOn is Coroutine other)
            {
                return other.m_done;
            }
            if (c.m_waitingOn is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            return Time.time >= c.m_resumeAt - 1e-4f;
        }

        /// <summary>Resumes the coroutines whose wait is over, then fires the invokes that are due.</summary>
        public static void RunFrame(bool endOfFrame)
        {
            foreach (Coroutine c in s_running.ToList())
            {
                if (!c.m_done && s_running.Contains(c) && Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
            if (endOfFrame)
            {
                return;
            }
            foreach (InvokeTimer timer in s_invokes.Where(i => i.Due <= Time.time + 1e-4f).ToList())
            {
                if (timer.Repeat >= 0f)
                {
                    timer.Due += System.Math.Max(timer.Repeat, EngineHost.FrameStep);
                }
                else
                {
                    s_invokes.Remove(timer);
                }
                if (timer.Owner)
                {
                    Messages.Call(timer.Owner, timer.Method, null);
                }
            }
        }

        public static void Stop(MonoBehaviour owner, object routineOrName)
        {
            foreach (Coroutine c in s_running.Where(c => c.m_owner == owner && (c == routineOrName || c.m_root == routineOrName || (routineOrName is string s && c.m_methodName == s))).ToList())
            {
                Finish(c);
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_running.Where(c => c.m_owner == owner).ToList())
            {
                Finish(c);
            }
        }

        public static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new InvokeTimer { Owner = owner, Method = method, Due = Time.time + delay, Repeat = repeat });
        }

        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => i.Owner == owner && i.Method == method);
        }

        public static void Clear()
        {
            s_running.Clear();
            s_invokes.Clear();
        }
    }
}
