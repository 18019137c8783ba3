// Stand-in for UnityEngine.JsonUtility: serialized fields (public or [SerializeField]) to and from JSON; also fills ScriptableObjects for Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object o = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, o);
            return (T)o;
        }

        public static void FromJsonOverwrite(string json, object target)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            Populate(doc.RootElement, target);
        }

        public static string ToJson(object obj)
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms))
                WriteFields(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(ValueType) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static object Populate(JsonElement e, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v))
                    f.SetValue(target, Read(v, f.FieldType));
            if (target is Color c && !e.TryGetProperty("a", out _))
            {
                c.a = 1f;
                return c;
            }
            return target;
        }

        static object Read(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString(), t)
                    : typeof(ScriptableObject).IsAssignableFrom(t) ? Populate(v, ScriptableObject.CreateInstance(t)) : null;
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                int i = 0;
                foreach (var x in v.EnumerateArray()) a.SetValue(Read(x, t.GetElementType()), i++);
                return a;
            }
            var o = Activator.CreateInstance(t, true);
            if (o is IDictionary d)
            {
                var args = GenericArgs(t, typeof(IDictionary<,>));
                foreach (var p in v.EnumerateObject())
                    d[args[0].IsEnum ? Enum.Parse(args[0], p.Name, true) : Convert.ChangeType(p.Name, args[0], CultureInfo.InvariantCulture)] = Read(p.Value, args[1]);
                return d;
            }
            if (o is IList l)
            {
                var et = GenericArgs(t, typeof(IList<>))[0];
                foreach (var x in v.EnumerateArray()) l.Add(Read(x, et));
                return l;
            }
            return Populate(v, o);
        }

        static Type[] GenericArgs(Type t, Type def) =>
            t.GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == def).GetGenericArguments();

        static void WriteFields(Utf8JsonWriter w, object o)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(o));
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case Object o: if (o == null) w.WriteNullValue(); else w.WriteStringValue(o.name); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case Enum e: w.WriteStringValue(e.ToString()); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry p in dict)
                    {
                        w.WritePropertyName(Convert.ToString(p.Key, CultureInfo.InvariantCulture));
                        Write(w, p.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var x in list) Write(w, x);
                    w.WriteEndArray();
                    break;
                default:
                    if (v.GetType().IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
                    else WriteFields(w, v);
                    break;
            }
        }
    }
}
