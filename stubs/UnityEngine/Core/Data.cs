// Stand-in for Unity's PlayerPrefs (a JSON file in the data folder) and JsonUtility (Unity's serialisation rules over Newtonsoft.Json).
#pragma warning disable SYSLIB0050 // IsSerializable/IsNotSerialized mirror Unity's [Serializable]/[NonSerialized] rules
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, JToken> values = new Dictionary<string, JToken>();
        static string FilePath => Path.Combine(Engine.dataDir, "playerprefs.json");

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            try { foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties()) values[p.Name] = p.Value; }
            catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
        }
        internal static void Clear() => values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Engine.dataDir);
            var o = new JObject();
            foreach (var kv in values) o[kv.Key] = kv.Value;
            File.WriteAllText(FilePath, o.ToString());
        }
        public static void SetInt(string key, int value) => values[key] = new JValue(value);
        public static void SetFloat(string key, float value) => values[key] = new JValue(value);
        public static void SetString(string key, string value) => values[key] = new JValue(value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v.Type == JTokenType.Float ? (float)v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || typeof(System.Collections.IEnumerable).IsAssignableFrom(t)) return "{}";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (!json.TrimStart().StartsWith("{")) throw new ArgumentException("JSON must represent an object type.");
            try { return JsonConvert.DeserializeObject(json, type, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Unity's rules: public or [SerializeField] instance fields (no properties) of supported types;
        // nullable values, dictionaries, DateTime and non-[Serializable] classes are skipped; nulls written as empty values.
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly && Supported(f.FieldType, 0))
                        .OrderBy(f => f.MetadataToken));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.PropertyName = member.Name;
                var ft = ((FieldInfo)member).FieldType;
                p.ValueProvider = new EmptyForNull(p.ValueProvider, ft);
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                return c;
            }

            static bool Supported(Type t, int depth)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (Nullable.GetUnderlyingType(t) != null || t == typeof(DateTime) || t == typeof(decimal)) return false;
                // Fields holding engine objects are left out here, whereas Unity's JsonUtility
                // writes them as instance IDs.
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Supported(t.GetElementType(), depth);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0], depth);
                if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
                return t.IsSerializable && !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(object).Assembly && depth < 10;
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType) return Activator.CreateInstance(type);
                return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
