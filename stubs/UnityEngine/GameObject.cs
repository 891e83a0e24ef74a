// Part of the stand-in for the Unity engine: GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineLoop.Objects.Add(this);
            transform = new Transform { m_GameObject = this };
            m_Components.Add(transform);
            EngineLoop.Components.Add(transform);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value)
            {
                m_ActiveSelf = value;
                EngineLoop.RefreshHierarchy(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the [RequireComponent] types first; a RectTransform replaces the Transform.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    SwapToRectTransform();
                }
                return transform;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type) == null)
                {
                    AddComponent(required.m_Type);
                }
            }
            Component c = Attach(type);
            Serialization.FillNulls(c, 0);
            EngineLoop.Refresh(c);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.Components.Add(c);
            return c;
        }

        void SwapToRectTransform()
        {
            Transform old = transform;
            var rect = new RectTransform
            {
                m_GameObject = this, m_Parent = old.m_Parent,
                m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale
            };
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            EngineLoop.Components[EngineLoop.Components.IndexOf(old)] = rect;
            m_Components[0] = transform = rect;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// Depth first, this object included; inactive objects only with includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                result.AddRange(go.m_Components.OfType<T>());
                foreach (Transform child in go.transform.m_Children)
                {
                    Collect(child.gameObject, includeInactive, result);
                }
            }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null here, where Unity throws.
            return EngineLoop.Objects.FirstOrDefault(go => !go.m_Destroyed && go.tag == tag && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_EnabledSent;

        /// <summary>
        /// Sends OnEnable / OnDisable when the object is active.
        /// </summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                EngineLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }
}
