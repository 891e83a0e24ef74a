// Part of the stand-in for the Unity engine: UnityEngine.Events (UnityEvent) and UnityEngine.UI
// (Graphic, Image, Text, Button). A Text prints its changes: that is the screen.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>
        /// A listener on an object inside the copied hierarchy is moved to that object's copy.
        /// </summary>
        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in m_Calls)
            {
                copy.m_Calls.Add(call.Target is Object target && map.TryGetValue(target, out Object mapped)
                    ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        [SerializeField] Material m_Material;


        /// <summary>
        /// A shared default material until one is set.
        /// </summary>
        public Material material
        {
            get { return m_Material ?? (s_DefaultMaterial ??= new Material()); }
            set { m_Material = value; }
        }

        protected virtual void OnEnable()
        {
            OnPopulateMesh(new VertexHelper());
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        [field: SerializeField] public Font font { get; set; }

        /// <summary>
        /// A change made while the object is active prints "[object name] text".
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value ??= "";
                if (m_Text != value)
                {
                    m_Text = value;
                    if (gameObject.activeInHierarchy)
                    {
                        Console.WriteLine("[" + gameObject.name + "] " + value);
                    }
                }
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Button : UIBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
