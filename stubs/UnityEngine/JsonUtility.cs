// Stand-in for UnityEngine.JsonUtility: serialized fields (public or [SerializeField]) from JSON; fills ScriptableObjects for Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object target)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            Populate(doc.RootElement, target);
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
            // A JSON string is taken as a Resources path and a JSON object becomes a new
            // ScriptableObject; Unity's JsonUtility does neither, storing object references by
            // instance ID.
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
            // Dictionaries are filled from JSON object keys here, though Unity's JsonUtility does
            // not serialize dictionaries.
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
    }
}
