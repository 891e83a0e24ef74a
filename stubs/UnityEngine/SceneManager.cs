// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement, with scenes as builders
// that the host registers by build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();
        static int? s_Pending;
        static int s_Active;
        static bool s_Loaded;

        public static void RegisterScene(int buildIndex, Action build)
        {
            s_Builders[buildIndex] = build;
        }

        /// <summary>
        /// Takes effect at the end of the current frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            s_Pending = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = s_Active };
        }

        /// <summary>
        /// Destroys the roots not kept by DontDestroyOnLoad, builds the scene, wakes it, then sends
        /// OnLevelWasLoaded (not for the first scene loaded).
        /// </summary>
        internal static void LoadPending()
        {
            if (s_Pending == null)
            {
                return;
            }
            int index = s_Pending.Value;
            s_Pending = null;
            foreach (GameObject go in EngineLoop.Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy)
                {
                    Object.DestroyImmediate(go);
                }
            }
            s_Active = index;
            if (!s_Builders.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene with build index " + index + " is not registered");
                return;
            }
            EngineLoop.Building = true;
            try
            {
                build();
            }
            finally
            {
                EngineLoop.Building = false;
            }
            EngineLoop.WakeAll();
            if (s_Loaded)
            {
                foreach (Component c in EngineLoop.Components.ToArray())
                {
                    if (c is MonoBehaviour m && !m.m_Destroyed && m.gameObject.activeInHierarchy)
                    {
                        EngineLoop.Send(m, "OnLevelWasLoaded", index);
                    }
                }
            }
            s_Loaded = true;
        }

        internal static void Reset()
        {
            s_Pending = null;
            s_Active = 0;
            s_Loaded = false;
        }
    }
}
