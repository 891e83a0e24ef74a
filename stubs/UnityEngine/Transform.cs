// Part of the stand-in for the Unity engine: Transform and RectTransform (rotation is kept but
// ignored by the position maths).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Transform root => m_Parent == null ? this : m_Parent.root;

        public Transform parent => m_Parent;

        /// <summary>
        /// World position: the parent's position plus the local position scaled by the parent's scales.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 d = point - position, s = lossyScale;
            return new Vector3(Divide(d.x, s.x), Divide(d.y, s.y), Divide(d.z, s.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// With worldPositionStays the world position and scale are kept, else the local values.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            EngineLoop.RefreshHierarchy(gameObject);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The local position's x and y (anchors and pivot are not modelled).
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>
        /// Bottom-left, top-left, top-right, bottom-right of a rectangle of sizeDelta centred on the
        /// position.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position, s = lossyScale;
            float w = m_SizeDelta.x * s.x / 2, h = m_SizeDelta.y * s.y / 2;
            corners[0] = p + new Vector3(-w, -h);
            corners[1] = p + new Vector3(-w, h);
            corners[2] = p + new Vector3(w, h);
            corners[3] = p + new Vector3(w, -h);
        }
    }
}
