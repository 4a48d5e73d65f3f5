// Stand-in for the Unity engine: JsonUtility, writing and reading what Unity serializes, with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Public and [SerializeField] instance fields (not static, readonly or [NonSerialized]; all fields of the
    // engine's own structs) of primitives, strings, enums (as numbers), [Serializable] classes and structs,
    // arrays and List<T> of those; references to engine objects as {"instanceID":n}.
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        /// <summary>
        /// Unity throws ArgumentException when given an engine object other than a MonoBehaviour or
        /// ScriptableObject, but this stub writes any object. For a type from the engine's own
        /// assembly that derives from Object, Fields yields nothing, so the result is {}.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions
                { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity also rejects abstract types here with the same ArgumentException. This stub
            // does not check for them, so such a type fails later in New with a different
            // exception.
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = New(type);
            Overwrite(Parse(json), obj);
            return obj;
        }

        /// <summary>
        /// Outside the Editor, Unity throws ArgumentException when objectToOverwrite is an engine
        /// object other than a MonoBehaviour or ScriptableObject. This stub has no such check, and
        /// for the engine's own types Fields finds nothing to set, so nothing changes.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Overwrite(Parse(json), objectToOverwrite);
        }

        static JsonElement Parse(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return doc.RootElement.Clone();
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static object New(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Base classes first; an engine object's own fields (name, transform...) are not written.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !(Own(t) && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || Own(t) || f.IsDefined(typeof(SerializeField), false))
                        && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Own(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Serializable(Type t)
        {
            var element = Element(t);
            if (element != null) return Element(element) == null && Serializable(element);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return (t.IsValueType && Own(t)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (var f in Fields(obj.GetType()))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
                }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            var element = Element(type);
            if (element != null)
            {
                writer.WriteStartArray();
                if (value != null) foreach (var item in (IEnumerable)value) WriteValue(writer, item, element, depth);
                writer.WriteEndArray();
            }
            else if (type == typeof(string)) writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (double.IsNaN(d) || double.IsInfinity(d)) writer.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (type == typeof(float)) writer.WriteNumberValue((float)value);
                else writer.WriteNumberValue(d);
            }
            else if (type == typeof(ulong)) writer.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive || type.IsEnum) writer.WriteNumberValue(Convert.ToInt64(value));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else WriteObject(writer, value ?? New(type), depth + 1);
        }

        static void Overwrite(JsonElement json, object obj)
        {
            foreach (var f in Fields(obj.GetType()))
                if (json.TryGetProperty(f.Name, out var value))
                {
                    var read = Read(value, f.FieldType, f.GetValue(obj), out var ok);
                    if (ok) f.SetValue(obj, read);
                }
        }

        static object Read(JsonElement json, Type type, object existing, out bool ok)
        {
            ok = true;
            var element = Element(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array) { ok = false; return null; }
                var items = new List<object>();
                foreach (var item in json.EnumerateArray())
                {
                    var read = Read(item, element, null, out var itemOk);
                    items.Add(itemOk ? read : element.IsValueType ? Activator.CreateInstance(element) : null);
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            switch (json.ValueKind)
            {
                case JsonValueKind.String:
                    if (type == typeof(string)) return json.GetString();
                    if ((type == typeof(float) || type == typeof(double))
                        && double.TryParse(json.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d))
                        return Convert.ChangeType(d, type);
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (type == typeof(bool)) return json.GetBoolean();
                    break;
                case JsonValueKind.Number:
                    if (type == typeof(float)) return json.GetSingle();
                    if (type == typeof(double)) return json.GetDouble();
                    if (type == typeof(ulong)) return json.GetUInt64();
                    if (type.IsEnum) return Enum.ToObject(type, json.GetInt64());
                    if (type.IsPrimitive && type != typeof(bool)) return Convert.ChangeType(json.GetInt64(), type);
                    break;
                case JsonValueKind.Object:
                    if (typeof(Object).IsAssignableFrom(type))
                    {
                        int id = json.TryGetProperty("instanceID", out var v) && v.TryGetInt32(out var i) ? i : 0;
                        return Object.Live(type).FirstOrDefault(o => o.GetInstanceID() == id);
                    }
                    if (type.IsPrimitive || type.IsEnum || type == typeof(string)) break;
                    var target = existing ?? New(type);
                    Overwrite(json, target);
                    return target;
            }
            ok = false;
            return null;
        }
    }
}
