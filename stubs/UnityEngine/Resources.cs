// Part of the stand-in for the Unity engine: Resources (files under Resources/ in the working
// directory) and PlayerPrefs (kept in memory until Save, then a JSON file in persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// ScriptableObject from &lt;path&gt;.json, TextAsset from .bytes or .txt; Sprite, AudioClip,
        /// Font and Material are blank placeholders. An asset is cached before its fields are read,
        /// so assets may refer to each other in a cycle.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Cache.TryGetValue(path, out Object cached))
            {
                return systemTypeInstance.IsInstanceOfType(cached) ? cached : null;
            }
            string file = Path.Combine("Resources", path);
            Object asset;
            string json = null;
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                if (!File.Exists(file + ".json"))
                {
                    return null;
                }
                json = File.ReadAllText(file + ".json");
                asset = ScriptableObject.CreateInstance(systemTypeInstance);
            }
            else if (systemTypeInstance == typeof(TextAsset))
            {
                string found = File.Exists(file + ".bytes") ? file + ".bytes" : file + ".txt";
                if (!File.Exists(found))
                {
                    return null;
                }
                asset = new TextAsset(File.ReadAllBytes(found));
            }
            else if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(AudioClip)
                || systemTypeInstance == typeof(Font) || systemTypeInstance == typeof(Material))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            else
            {
                return null;
            }
            asset.name = Path.GetFileName(path);
            asset.m_ResourcePath = path;
            s_Cache[path] = asset;
            if (json != null)
            {
                JsonUtility.FromJsonOverwrite(json, asset);
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload?.m_ResourcePath != null)
            {
                s_Cache.Remove(assetToUnload.m_ResourcePath);
            }
        }

        internal static void Clear()
        {
            s_Cache.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values => s_Values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        /// <summary>
        /// Forgets the values read, so the next call reads the file again.
        /// </summary>
        internal static void Unload()
        {
            s_Values = null;
        }
    }
}
