// Part of the stand-in for the Unity engine: the frame loop that the host drives, the messages
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnLevelWasLoaded) and Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int s_Frame;

        /// <summary>
        /// True while a scene builder runs: objects made meanwhile wake after it returns.
        /// </summary>
        internal static bool Building;

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// One frame: Start for new components, Update, coroutines, then the pending destroys, the
        /// pending scene load and the end of the one-frame input.
        /// </summary>
        public static void Step()
        {
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which no component receives here.
            s_Frame++;
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour m && m.m_EnabledSent && !m.m_Started && !m.m_Destroyed)
                {
                    m.m_Started = true;
                    Send(m, "Start");
                }
            }
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour m && m.m_EnabledSent && m.m_Started && !m.m_Destroyed)
                {
                    Send(m, "Update");
                }
            }
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.m_Done || coroutine.m_Frame >= s_Frame)
                {
                    continue;
                }
                bool ready;
                try
                {
                    ready = coroutine.Ready;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Stop();
                    continue;
                }
                if (ready)
                {
                    coroutine.Step();
                }
            }
            FlushDestroys();
            SceneManager.LoadPending();
            // Destroy() calls made while the new scene woke.
            FlushDestroys();
            Input.EndFrame();
        }

        static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in pending)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>
        /// Destroys every object at once and clears the engine's state; registered scenes stay.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < 3 && Objects.Count > 0; i++)
            {
                foreach (GameObject go in Objects.ToArray())
                {
                    if (go.transform.m_Parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            Objects.Clear();
            Components.Clear();
            Coroutines.Clear();
            s_PendingDestroy.Clear();
            Building = false;
            s_Frame = 0;
            QuitRequested = false;
            SceneManager.Reset();
            Resources.Clear();
            PlayerPrefs.Unload();
            Input.Reset();
            Screen.SetResolution(1280, 720, false);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// OnDisable then OnDestroy, over the whole hierarchy for a GameObject.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj is Transform)
            {
                return;
            }
            if (!(obj is GameObject go))
            {
                if (obj is Component c)
                {
                    SendDestroy(c);
                    c.gameObject.m_Components.Remove(c);
                    Components.Remove(c);
                }
                obj.m_Destroyed = true;
                return;
            }
            var hierarchy = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (GameObject g in hierarchy)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    SendDestroy(c);
                }
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            foreach (GameObject g in hierarchy)
            {
                g.m_Destroyed = true;
                g.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            Objects.RemoveAll(g => g.m_Destroyed);
            Components.RemoveAll(c => c.m_Destroyed);
        }

        static void SendDestroy(Component c)
        {
            if (c is Behaviour b && !b.m_Destroyed)
            {
                if (b.m_EnabledSent)
                {
                    b.m_EnabledSent = false;
                    Send(b, "OnDisable");
                }
                (b as MonoBehaviour)?.StopAllCoroutines();
                if (b.m_Awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (!Building)
            {
                foreach (Component c in go.GetComponentsInChildren<Component>(true))
                {
                    Refresh(c);
                }
            }
        }

        /// <summary>
        /// Brings a behaviour's messages in line with its state: Awake on first activation,
        /// OnEnable / OnDisable as it turns on or off, coroutines stopped while inactive.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (Building || c.m_Destroyed || !(c is Behaviour b))
            {
                return;
            }
            if (!b.m_Awoken && b.gameObject.activeInHierarchy)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Destroyed)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            bool on = active && b.m_Enabled;
            if (on && !b.m_EnabledSent)
            {
                b.m_EnabledSent = true;
                Send(b, "OnEnable");
            }
            else if (!on && b.m_EnabledSent)
            {
                b.m_EnabledSent = false;
                Send(b, "OnDisable");
            }
            if (!active)
            {
                (b as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Wakes everything a scene builder made, in creation order.
        /// </summary>
        internal static void WakeAll()
        {
            foreach (Component c in Components.ToArray())
            {
                Refresh(c);
            }
        }

        /// <summary>
        /// Calls the message on the most derived type that declares it, whatever its access; an
        /// exception is logged, as Unity does.
        /// </summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            Type type = c.GetType();
            if (!s_Messages.TryGetValue((type, message), out MethodInfo method))
            {
                int parameters = arg == null ? 0 : 1;
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == parameters);
                }
                s_Messages[(type, message)] = method;
            }
            if (method != null)
            {
                try
                {
                    method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always a sixtieth of a second, so time moves exactly with frames; Unity measures the
        /// real length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static int frameCount => EngineLoop.s_Frame;
        internal static double timeAsDouble => EngineLoop.s_Frame / 60.0;
    }
}
