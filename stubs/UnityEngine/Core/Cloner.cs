// Stands in for Unity's object cloning (Instantiate) and its serialization rules, which JsonUtility shares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                var copy = original.CloneShallow();
                if (original is ScriptableObject) CopyFields(original, copy, typeof(ScriptableObject), new Dictionary<Object, Object>(), 0);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            Engine.s_Cloning++;
            try
            {
                root = CloneTree(srcGo, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, typeof(Component), map, 0);
                root.m_Name = srcGo.m_Name + "(Clone)";
                Transform src = srcGo.m_Transform, t = root.m_Transform;
                if (parent != null) t.SetParentRaw(parent);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent == null || worldSpace) { t.position = src.position; t.rotation = src.rotation; }
            }
            finally { Engine.s_Cloning--; }
            Engine.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = src.m_Transform is RectTransform ? new GameObject(src.m_Name, typeof(RectTransform)) : new GameObject(src.m_Name);
            go.m_Active = src.m_Active;
            go.m_Tag = src.m_Tag;
            go.layer = src.layer;
            go.m_Transform.CopyFrom(src.m_Transform);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (var c in src.m_Components)
                if (!(c is Transform)) map[c] = go.NewComponent(c.GetType());
            foreach (var child in src.m_Transform.m_Children)
                CloneTree(child.m_GameObject, map).m_Transform.SetParentRaw(go.m_Transform);
            return go;
        }

        // Copies every serialized field declared below 'stopAt'; Object references inside the copied
        // hierarchy are pointed at their clones, [Serializable] values are deep-copied.
        static void CopyFields(object src, object dst, Type stopAt, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (var f in SerializedFields(t)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return v is Object o && map.TryGetValue(o, out var clone) ? clone : v;
            if (type == typeof(string)) return v ?? "";
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && IsUnityType(type))) return v;
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var a = (Array)v;
                var r = Array.CreateInstance(et, a == null ? 0 : a.Length);
                for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                return r;
            }
            if (IsList(type))
            {
                var et = type.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(type);
                if (v != null) foreach (var x in (IList)v) r.Add(CopyValue(x, et, map, depth + 1));
                return r;
            }
            if (depth > 7) return type.IsValueType ? v : null;
            var copy = New(type);
            if (v != null) CopyFields(v, copy, typeof(object), map, depth + 1);
            return copy;
        }

        static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsUnityType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        // Types Unity serializes: primitives, enums, strings, Unity structs, Object references, [Serializable]
        // classes and structs (not System ones), and one-level arrays / List<T> of those.
        internal static bool IsSerializable(Type t, bool element = false)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializable(t.GetGenericArguments()[0], true);
            if (t.IsValueType && IsUnityType(t)) return true;
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        // Serialized fields declared on exactly this type: public or [SerializeField], not static, readonly
        // or [NonSerialized], of a serializable type.
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var found)) return found;
            var list = new List<FieldInfo>();
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                    list.Add(f);
            return s_Fields[t] = list.ToArray();
        }
    }
}
