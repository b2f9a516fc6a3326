// The engine stand-in's Instantiate (not Unity API): copies a hierarchy with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            EngineLoop.Suspended = true;
            GameObject root;
            try
            {
                root = Build(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && (!(from is Transform) || from is RectTransform)) CopyFields(from, pair.Value, map);
            }
            finally { EngineLoop.Suspended = false; }
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldSpace && position == null) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            }
            else { t.localPosition = source.transform.position; t.localRotation = source.transform.rotation; }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.gameObject.activeInHierarchy) EngineLoop.Activate(mb);
            return original is Component oc ? (Object)map[oc] : root;
        }

        private static GameObject Build(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.ComponentList.Where(c => !(c is Transform) && !c._destroyed))
            {
                Component copy = go.GetComponent(c.GetType()) is Component existing && existing.GetType() == c.GetType() && !map.ContainsValue(existing)
                    ? existing : go.AddComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children)
                Build(child.gameObject, map).transform.SetParent(go.transform, false);
            if (!source.activeSelf) go.SetActive(false);
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return SerializedFields.IsSerialized(f) || f.IsDefined(typeof(SerializeReference), true);
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return null;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType:
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                }
            }
            Type type = value.GetType();
            // A value whose type is not marked serializable is shared with the original here;
            // Unity does not serialize such a field, so its clone keeps its own default.
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable || type.IsGenericType && !type.IsValueType && !(value is Events.UnityEventBase)) return value;
            object clone = type.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsLiteral) f.SetValue(clone, CopyValue(f.GetValue(value), map));
            return clone;
        }
    }
}
