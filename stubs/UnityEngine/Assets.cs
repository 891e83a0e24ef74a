// Part of the stand-in for the Unity engine: assets (ScriptableObject, TextAsset and blank
// Sprite, AudioClip, Font, Material), SpriteRenderer and Camera. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // Only constructs the object; Unity's CreateInstance also calls the new instance's
            // Awake and OnEnable, which this stub never sends.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// A fixed one-unit square whatever the sprite, where Unity derives bounds from the
        /// sprite's rect and pixels per unit.
        /// </summary>
        public Bounds bounds => new Bounds { size = new Vector3(1, 1, 0) };
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                foreach (var pair in source.m_Colors)
                {
                    m_Colors[pair.Key] = pair.Value;
                }
            }
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        /// <summary>
        /// An unset colour reads as white.
        /// </summary>
        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color value) ? value : Color.white;
        }
    }

    public sealed class SpriteRenderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public Material material { get; set; } = new Material();
    }

    /// <summary>
    /// Orthographic maths around the camera's position; rotation is ignored.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public float orthographicSize { get; set; } = 5;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => EngineLoop.Components.OfType<Camera>().FirstOrDefault(c => !c.m_Destroyed && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            return new Vector3((position.x - camera.x) / (2 * orthographicSize * aspect) + 0.5f,
                (position.y - camera.y) / (2 * orthographicSize) + 0.5f, position.z - camera.z);
        }
    }
}
