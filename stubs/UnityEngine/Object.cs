// Part of the stand-in for the Unity engine: UnityEngine.Object (Unity's null, Instantiate,
// Destroy, Find) and the field copying that Instantiate and JsonUtility share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;
        internal string m_ResourcePath;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other == null || other is Object ? this == (Object)other : false;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A component or child object marks its root here, where Unity only warns for an
                // object that is not a root and does not keep it.
                go.transform.root.gameObject.m_DontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components on active objects are searched, so asking for GameObject finds
            // nothing here, where Unity returns the active GameObjects.
            return EngineLoop.Components.Where(c => c is T && !c.m_Destroyed && c.gameObject.activeInHierarchy).Cast<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// A GameObject or Component clones the whole hierarchy (woken before returning, unless a
        /// scene is being built); any other object gets a copy of its serialized fields.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A null original reaches this line and fails with a NullReferenceException from
                // GetType, where Unity throws an ArgumentException saying the object to
                // instantiate is null.
                var copy = (Object)Serialization.New(original.GetType());
                Serialization.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            GameObject clone = Serialization.CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            clone.m_ActiveSelf = source.m_ActiveSelf;
            EngineLoop.RefreshHierarchy(clone);
            return (T)map[original];
        }
    }

    /// <summary>
    /// Unity's rules for serialized fields: public or [SerializeField], not [NonSerialized], not
    /// readonly, of a type Unity serializes.
    /// </summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_JsonFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// JSON is lenient about field types (any but delegates); copying follows Unity strictly.
        /// </summary>
        public static FieldInfo[] Fields(Type type, bool json = false)
        {
            var cache = json ? s_JsonFields : s_Fields;
            if (!cache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (json || IsSerializable(f.FieldType))));
                }
                cache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        public static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// As Unity's serializer does, a serialized string becomes empty and a null array, list or
        /// serializable class a new one, filled the same way down to Unity's depth limit.
        /// </summary>
        public static void FillNulls(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t))
                {
                    value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                    f.SetValue(target, value);
                }
                if (depth < 10 && value != null && !t.IsValueType && !(value is string || value is IList || value is Object))
                {
                    FillNulls(value, depth + 1);
                }
            }
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        /// <summary>
        /// Objects inside the copied hierarchy are remapped, other Objects shared; arrays, lists and
        /// serializable classes are deep-copied.
        /// </summary>
        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is UnityEventBase e)
            {
                return e.Clone(map);
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Copy(array.GetValue(i), map), i);
                }
                return result;
            }
            if (value is IList list)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    result.Add(Copy(item, map));
                }
                return result;
            }
            // A boxed struct from GetValue is already a fresh copy.
            object copy = value.GetType().IsValueType ? value : New(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }

        public static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CreateCopies(original, null, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            return root;
        }

        /// <summary>
        /// The copy's root starts inactive, so nothing wakes before every field is copied.
        /// </summary>
        static GameObject CreateCopies(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.m_ActiveSelf = parent != null && source.m_ActiveSelf;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                Component copy = c is Transform ? go.transform : go.Attach(c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                CreateCopies(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }
    }
}
