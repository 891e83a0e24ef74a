// Part of the stand-in for the Unity engine: JsonUtility through Newtonsoft.Json with Unity's
// field rules; an asset held in a field is written and read as its Resources path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Enums are written and read as their names through StringEnumConverter, where Unity's
        /// JsonUtility writes them as integers.
        /// </summary>
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new StringEnumConverter() },
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, s_Settings);
        }

        /// <summary>
        /// Newtonsoft sends no deserialized callback to the object it populates, so it is sent here.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // With the json flag, fields of any type but delegates are written, so a
                // Dictionary field or a class without [Serializable] goes into the JSON here,
                // though Unity's JsonUtility skips it.
                return Serialization.Fields(objectType, true).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                Type type = property.PropertyType;
                Type item = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    property.Converter = AssetPathConverter.Instance;
                }
                else if (item != null && typeof(Object).IsAssignableFrom(item))
                {
                    property.ItemConverter = AssetPathConverter.Instance;
                }
                return property;
            }

            /// <summary>
            /// ISerializationCallbackReceiver, at every level; types without a parameterless
            /// constructor are made uninitialized, as Unity does.
            /// </summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }
        }

        class AssetPathConverter : JsonConverter
        {
            public static readonly AssetPathConverter Instance = new AssetPathConverter();

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // An asset is written as its Resources path string, or null when it is missing,
                // destroyed or has no path, where Unity's JsonUtility writes an object reference
                // as its instance ID.
                writer.WriteValue(value is Object asset && asset ? asset.m_ResourcePath : null);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType != JsonToken.String)
                {
                    reader.Skip();
                    return null;
                }
                string path = (string)reader.Value;
                return path.Length == 0 ? null : Resources.Load(path, objectType);
            }
        }
    }
}
