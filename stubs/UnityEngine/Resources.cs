// Stand-in for Unity's Resources, TextAsset, ScriptableObject and JsonUtility. Resources.Load reads the
// files that the project ships under src/Resources (copied beside the program as Resources/); anything
// else is a blank placeholder: a prefab is an empty object that fills itself in as it is used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(Array.Empty<byte>()) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes => data;
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var m in new[] { "Awake", "OnEnable" })
                type.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(o, null);
            return o;
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void ClearCache() => cache.Clear();

        static string FileFor(string path)
        {
            var full = Path.Combine(Root, path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (cache.TryGetValue((path, type), out var hit) && Object.IsAlive(hit)) return hit;
            Object result = null;
            var file = FileFor(path);
            var name = Path.GetFileName(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                result = new TextAsset(File.ReadAllBytes(file)) { name = name };
            else if (type == typeof(TextAsset)) return null;
            else if (type == typeof(Object) || type == typeof(GameObject)) result = Engine.PlaceholderPrefab(name);
            else if (typeof(Component).IsAssignableFrom(type)) result = Engine.PlaceholderPrefab(name).GetComponent(type);
            else if (!type.IsAbstract) result = Engine.Blank(type, name);
            if (result is ScriptableObject asset) Engine.AssetMade(asset);
            return cache[(path, type)] = result;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return Array.Empty<Object>();
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDoneValue = true };
    }

    // Public fields and [SerializeField] fields, as Unity serializes them.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return Read(JsonNode.Parse(json), type);
        }
        public static void FromJsonOverwrite(string json, object target) => Fill(JsonNode.Parse(json) as JsonObject, target);
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : Write(obj).ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = prettyPrint });

        static object Read(JsonNode node, Type t)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node.GetValue<object>()?.ToString();
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<long>());
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<object>().ToString(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = ((JsonArray)node).Select(n => Read(n, et)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var obj = Activator.CreateInstance(t, true);
            Fill(node as JsonObject, obj);
            return obj;
        }

        static void Fill(JsonObject o, object target)
        {
            if (o == null) return;
            foreach (var f in Engine.SerializedFields(target.GetType()))
                if (o.TryGetPropertyValue(f.Name, out var v) && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(target, Read(v, f.FieldType));
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static JsonNode Write(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case IConvertible c when v.GetType().IsPrimitive: return JsonValue.Create(Convert.ToDouble(c));
                case IEnumerable list: return new JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            var o = new JsonObject();
            foreach (var f in Engine.SerializedFields(v.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) o[f.Name] = Write(f.GetValue(v));
            return o;
        }
    }
}
