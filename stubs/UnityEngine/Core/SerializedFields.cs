// The engine stand-in's deserialization defaults (not Unity API): serialized fields are never null, as Unity's serializer leaves them.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsStatic || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true)
                || Array.Exists(f.GetCustomAttributes(true), a => a.GetType().Name == "OdinSerializeAttribute");
        }

        /// <summary>Fills null serialized strings, lists, arrays and [Serializable] classes, as loading does.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            // Stops after nesting depth 7, while Unity's serializer goes down to its depth limit
            // of 10 and warns beyond it.
            if (depth > 7) return;
            for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.FieldType.IsValueType || f.GetValue(obj) != null) continue;
                    object value = Create(f.FieldType);
                    if (value == null) continue;
                    f.SetValue(obj, value);
                    if (!(value is string) && !(value is IEnumerable)) FillDefaults(value, depth + 1);
                }
        }

        private static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(type);
            if (!type.IsSerializable || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return Activator.CreateInstance(type, true);
        }
    }
}
