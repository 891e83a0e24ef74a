// Part of the stand-in for the Unity engine: MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine to its first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_Owner = this, m_Routine = routine };
            coroutine.m_Stack.Push(routine);
            m_Coroutines.Add(coroutine);
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            m_Coroutines.Find(c => c.m_Routine == routine)?.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }
    }

    /// <summary>
    /// A running routine; a yielded IEnumerator runs nested inside it, a yielded Coroutine is
    /// waited for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_Frame;
        internal bool m_Done;

        internal Coroutine()
        {
        }

        internal bool Ready
        {
            get
            {
                switch (m_Wait)
                {
                    case WaitForSeconds _: return Time.timeAsDouble >= m_ResumeAt - 1e-6;
                    case WaitUntil until: return until.m_Predicate();
                    case Coroutine other: return other.m_Done;
                    default: return true;
                }
            }
        }

        /// <summary>
        /// Advances to the next yield; a stop from inside the step ends it there.
        /// </summary>
        internal void Step()
        {
            m_Frame = Time.frameCount;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = top.Current;
                if (m_Wait is WaitForSeconds wait)
                {
                    m_ResumeAt = Time.timeAsDouble + wait.m_Seconds;
                }
                return;
            }
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            EngineLoop.Coroutines.Remove(this);
        }
    }
}
