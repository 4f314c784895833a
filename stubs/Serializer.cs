// Stand-in for Unity (UnityEngine): Unity's serializer rules (which fields are serialized, the values it gives
// fields left null, Instantiate's field copy) and JsonUtility on top of System.Text.Json. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(All | BindingFlags.DeclaredOnly)).Where(f =>
                !f.IsInitOnly && !f.IsNotSerialized && !f.IsDefined(typeof(CompilerGeneratedAttribute)) &&
                (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType));
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t) is Type e && !e.IsArray && !IsList(e) && Serializable(e);
            if (IsList(t)) return Element(t) is Type e2 && !e2.IsArray && !IsList(e2) && Serializable(e2);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
                   (IsEngine(t) && t.IsValueType) || (!t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !IsEngine(t));
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t);

        internal static object New(Type t) =>
            t.GetConstructor(All, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>What Unity's serializer gives fields left null: "", empty arrays and lists, new serializable objects.</summary>
        internal static void FillDefaults(object o, int depth = 0)
        {
            // Recursion stops once depth passes 7, so nested plain objects get defaults for eight
            // levels, while Unity's serializer goes down to a depth limit of ten.
            if (o == null || depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                object v = f.GetValue(o);
                Type t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(Element(t), 0);
                    else if (IsList(t) || IsPlainClass(t)) v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (IsPlainClass(t)) FillDefaults(v, depth + 1);
                else if ((t.IsArray || IsList(t)) && IsPlainClass(Element(t))) foreach (object e in (IList)v) FillDefaults(e, depth + 1);
            }
        }

        /// <summary>Instantiate's copy: engine components copy all their state, scripts their serialized fields.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var fields = IsEngine(from.GetType())
                ? EngineFields(from.GetType())
                : Fields(from.GetType()).Concat(EngineFields(typeof(MonoBehaviour)).Where(f => f.Name == "enabled_"));
            foreach (FieldInfo f in fields) f.SetValue(to, Clone(f.GetValue(from), map));
        }

        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly || f.FieldType.IsValueType) yield return f;
        }

        static object Clone(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object u: return map.TryGetValue(u, out Object m) ? m : u;
                case string _: return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Clone(a.GetValue(i), map), i);
                    return arr;
                case IList l when IsList(v.GetType()):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) list.Add(Clone(e, map));
                    return list;
            }
            Type t = v.GetType();
            if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || IsEngine(t)) return v;
            object copy = New(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(copy, Clone(f.GetValue(v), map));
            return copy;
        }

        internal static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (object e in (IList)v) Write(w, e, Element(t));
                w.WriteEndArray();
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                // The instanceID written here is the object's runtime hash code from
                // RuntimeHelpers.GetHashCode, which is not the value that GetInstanceID returns,
                // and that instance ID is what Unity writes.
                w.WriteStartObject(); w.WriteNumber("instanceID", v == null ? 0 : RuntimeHelpers.GetHashCode(v)); w.WriteEndObject();
            }
            else
            {
                v ??= New(t);
                w.WriteStartObject();
                foreach (FieldInfo f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType); }
                w.WriteEndObject();
            }
        }

        internal static object Read(JsonElement e, Type t, object existing)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.TryGetInt64(out long whole) ? (object)whole : e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t.IsArray || IsList(t))
            {
                Type et = Element(t);
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                return list;
            }
            object o = existing ?? New(t);
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (FieldInfo f in Fields(t))
                if (e.TryGetProperty(f.Name, out JsonElement p)) f.SetValue(o, Read(p, f.FieldType, null));
            return o;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream)) Serializer.Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            using JsonDocument doc = JsonDocument.Parse(json);
            object result = Serializer.Read(doc.RootElement, typeof(T), null);
            Serializer.FillDefaults(result);
            return (T)result;
        }
    }
}
