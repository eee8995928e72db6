// Stand-in for Unity's serialization: which fields are serialized, Instantiate's deep copy, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using StandIn;

namespace StandIn
{
    internal static class Copier
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity's serialized fields of a type and its bases (below the engine's own classes): public or [SerializeField],
        /// not static, readonly or [NonSerialized], of a serializable type. Delegates only with [SerializeField] (the UnityEvent stand-in's calls).
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (!s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(UnityEngine.Object)
                    && t != typeof(UnityEngine.Component) && t != typeof(UnityEngine.Behaviour) && t != typeof(UnityEngine.MonoBehaviour)
                    && t != typeof(UnityEngine.Transform); t = t.BaseType)
                {
                    int at = 0;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = f.IsDefined(typeof(UnityEngine.SerializeField), true);
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || marked) && IsSerializable(f.FieldType)
                            && (marked || !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        {
                            list.Insert(at++, f);
                        }
                    }
                }
                s_Fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Nested arrays and lists of lists pass this check recursively, so they are copied
                // here; Unity's serializer serializes neither jagged arrays nor a List of Lists.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// Instantiate: a GameObject (or a component's GameObject) is copied with its children and components, serialized fields
        /// pointing inside the copy are pointed at the copies, and the copy wakes once built; other objects are copied alone.
        /// </summary>
        internal static UnityEngine.Object Instantiate(UnityEngine.Object original, UnityEngine.Transform parent, bool worldPositionStays)
        {
            Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            UnityEngine.GameObject source = original as UnityEngine.GameObject ?? (original as UnityEngine.Component)?.gameObject;
            if (source is null)
            {
                // A null original fails here with a NullReferenceException, where Unity's
                // Instantiate throws an ArgumentException.
                Type t = original.GetType();
                ConstructorInfo copyConstructor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new[] { t });
                UnityEngine.Object clone = copyConstructor != null ? (UnityEngine.Object)copyConstructor.Invoke(new object[] { original }) : original.CloneAsset();
                if (copyConstructor == null)
                {
                    CopyFields(original, clone, map);
                }
                clone.name = original.name + "(Clone)";
                return clone;
            }
            List<(UnityEngine.Component, UnityEngine.Component)> pairs = new List<(UnityEngine.Component, UnityEngine.Component)>();
            UnityEngine.GameObject copy = CopyTree(source, map, pairs);
            foreach ((UnityEngine.Component from, UnityEngine.Component to) in pairs)
            {
                CopyFields(from, to, map);
            }
            copy.name = source.name + "(Clone)";
            UnityEngine.Transform tr = copy.transform;
            tr.m_Parent = parent;
            parent?.m_Children.Add(tr);
            if (worldPositionStays)
            {
                tr.position = source.transform.position;
                tr.rotation = source.transform.rotation;
            }
            EngineHost.ActiveChanged(copy, false);
            return map[original];
        }

        static UnityEngine.GameObject CopyTree(UnityEngine.GameObject source, Dictionary<UnityEngine.Object, UnityEngine.Object> map,
            List<(UnityEngine.Component, UnityEngine.Component)> pairs)
        {
            UnityEngine.GameObject go = new UnityEngine.GameObject(source.name, source.transform.GetType(), false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            go.transform.CopyLocal(source.transform);
            foreach (UnityEngine.Component c in source.m_Components)
            {
                UnityEngine.Component n = c is UnityEngine.Transform ? go.transform : go.Attach(c.GetType());
                if (c is UnityEngine.Behaviour b)
                {
                    ((UnityEngine.Behaviour)n).m_Enabled = b.m_Enabled;
                }
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (UnityEngine.Transform child in source.transform.m_Children)
            {
                UnityEngine.Transform t = CopyTree(child.gameObject, map, pairs).transform;
                t.m_Parent = go.transform;
                go.transform.m_Children.Add(t);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            switch (value)
            {
                // A null field of a serializable class stays null in the copy; Unity's serializer
                // cannot keep such a field null and gives the copy a new default instance instead.
                case null:
                    return null;
                case UnityEngine.Object o:
                    return map.TryGetValue(o, out UnityEngine.Object copied) ? copied : o;
                // Structs are returned as they are, so a Unity Object reference held inside a
                // serializable struct keeps pointing at the original; Unity points such references
                // at the copy, as it does for any other serialized field.
                case string or Delegate or ValueType:
                    return value;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                    return array;
                case IList list when IsList(value.GetType()):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            object copy = New(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, obj, obj.GetType());
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default : (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            object result = Copier.New(type);
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json))
            {
                using JsonDocument document = JsonDocument.Parse(json);
                Read(document.RootElement, objectToOverwrite);
            }
        }

        /// <summary>Unity Objects and delegates are left out of JSON.</summary>
        static bool IsJson(Type t)
        {
            if (t.IsArray || Copier.IsList(t))
            {
                return IsJson(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]);
            }
            return !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void Write(Utf8JsonWriter w, object value, Type t)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)value);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)value);
            }
            else if (t.IsPrimitive || t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (t.IsArray || Copier.IsList(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    Write(w, item, element);
                }
                w.WriteEndArray();
            }
            else
            {
                value ??= Copier.New(t);
                w.WriteStartObject();
                foreach (FieldInfo f in Copier.Fields(value.GetType()))
                {
                    // Fields holding Unity Objects are left out here, while Unity's JsonUtility
                    // writes them as instance IDs.
                    if (IsJson(f.FieldType))
                    {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(value), f.FieldType);
                    }
                }
                w.WriteEndObject();
            }
        }

        static void Read(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            foreach (FieldInfo f in Copier.Fields(target.GetType()))
            {
                if (IsJson(f.FieldType) && e.TryGetProperty(f.Name, out JsonElement v))
                {
                    f.SetValue(target, Value(v, f.FieldType));
                }
            }
        }

        static object Value(JsonElement v, Type t)
        {
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t == typeof(float) || t == typeof(double))
            {
                return Convert.ChangeType(v.GetDouble(), t);
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(v.GetInt64(), t);
            }
            if (t.IsArray || Copier.IsList(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Value(item, element));
                }
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                return list;
            }
            object nested = Copier.New(t);
            Read(v, nested);
            return nested;
        }
    }
}
