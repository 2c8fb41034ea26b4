// Stand-in for Unity's serializer, Resources and JsonUtility (UnityEngine): serialized fields get
// Unity's defaults, assets are read from the Resources folder beside the program (.json assets,
// .png placeholder sprites).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        internal const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(Declared))
                    yield return field;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type) => AllFields(type).Where(f =>
            !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        private static bool IsNested(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive &&
            !t.IsEnum && !t.IsGenericType && t.Namespace?.StartsWith("System") != true && !typeof(Object).IsAssignableFrom(t);

        private static object New(Type t) => t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>
        /// Strings, arrays and nested serializable classes are never null, as Unity's serializer
        /// leaves them.
        /// </summary>
        internal static void FillDefaults(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                object value = f.GetValue(o);
                if (f.FieldType == typeof(string))
                    value ??= "";
                else if (f.FieldType.IsArray)
                    value ??= Array.CreateInstance(f.FieldType.GetElementType(), 0);
                else if (IsNested(f.FieldType) && depth < 7)
                {
                    value ??= New(f.FieldType);
                    FillDefaults(value, depth + 1);
                }
                f.SetValue(o, value);
            }
        }

        internal static void Fill(object o, JsonElement json)
        {
            List<FieldInfo> fields = Fields(o.GetType()).ToList();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == property.Name);
                f?.SetValue(o, Read(property.Value, f.FieldType, f.GetValue(o)));
            }
        }

        private static object Read(JsonElement json, Type t, object current)
        {
            if (json.ValueKind == JsonValueKind.Null)
                return null;
            if (t == typeof(string))
                return json.GetString();
            if (t == typeof(bool))
                return json.GetBoolean();
            // Enums are read from their names here. Unity's JsonUtility writes and reads them as
            // integers.
            if (t.IsEnum)
                return Enum.Parse(t, json.GetString());
            if (t.IsPrimitive)
                return Convert.ChangeType(json.GetDouble(), t);
            // An asset field is read as a Resources path and loaded. Unity's JsonUtility does not
            // load assets by path.
            if (typeof(Object).IsAssignableFrom(t))
                return Resources.Load(json.GetString(), t);
            if (t.IsArray)
            {
                JsonElement[] items = json.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Read(items[i], t.GetElementType(), null), i);
                return array;
            }
            object value = current ?? New(t);
            FillDefaults(value, 0);
            Fill(value, json);
            return value;
        }
    }

    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using JsonDocument document = JsonDocument.Parse(json);
            Serializer.Fill(objectToOverwrite, document.RootElement);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// path.png is a Sprite named after the file; path.json a TextAsset or an asset of the
        /// asked type. The same path gives the same object.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Loaded.TryGetValue(path, out Object asset))
            {
                string name = Path.GetFileName(path);
                if (File.Exists(file + ".png"))
                    asset = new Sprite { name = name };
                else if (!File.Exists(file + ".json"))
                    return null;
                else if (type == typeof(TextAsset))
                    asset = new TextAsset { name = name, text = File.ReadAllText(file + ".json") };
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    asset = ScriptableObject.CreateInstance(type);
                    asset.name = name;
                    Loaded[path] = asset;
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), asset);
                }
                Loaded[path] = asset;
            }
            // An asset already cached under the path is returned only if it has the asked type, so
            // the same path cannot give two types. In Unity, one path can hold assets of different
            // types.
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
