// Stand-in for the engine's Instantiate: copies a GameObject hierarchy with its components and
// their serialized fields, pointing references inside the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

static class Cloner
{
    internal static Object Clone(Object original)
    {
        var source = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject root;
        Host.Hold(1);
        try
        {
            root = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;
            root.transform.eulerAngles = source.transform.eulerAngles;
        }
        finally { Host.Hold(-1); }
        // Awake runs now for an active clone (unless it is an asset or a scene is being built).
        Host.Wake(root);
        return map[original];
    }

    static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var go = new GameObject(source.name);
        go.SetActive(source.activeSelf);
        map[source] = go;
        map[source.transform] = go.transform;
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var c in source._components)
        {
            if (c is Transform || c._destroyed) continue;
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy._gameObject = go;
            go._components.Add(copy);
            map[c] = copy;
        }
        foreach (var child in source.transform._children)
            if (!child.gameObject._destroyed) CloneTree(child.gameObject, go.transform, map);
        return go;
    }

    // Fields as the engine serializes them: public or [SerializeField] on script classes, all
    // fields not marked [NonSerialized] on the stand-in's own classes.
    static void CopyFields(object from, object to, Dictionary<Object, Object> map)
    {
        for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        {
            var engine = t.Assembly == typeof(Object).Assembly;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                object value;
                if (TryCopy(f.GetValue(from), map, out value)) f.SetValue(to, value);
            }
        }
    }

    static bool TryCopy(object value, Dictionary<Object, Object> map, out object result)
    {
        result = value;
        var type = value == null ? null : value.GetType();
        if (value == null || value is string || type.IsValueType) return true;
        if (value is Object)
        {
            Object mapped;
            if (map.TryGetValue((Object)value, out mapped)) result = mapped;
            return true;
        }
        var list = value as IList;
        if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
            for (var i = 0; i < list.Count; i++)
            {
                object item;
                if (!TryCopy(list[i], map, out item)) return false;
                if (type.IsArray) copy[i] = item;
                else copy.Add(item);
            }
            result = copy;
            return true;
        }
        // A [System.Serializable] class of the scripts is copied by value, as the engine does.
        if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType
            || type.Assembly == typeof(object).Assembly || value is Delegate) return false;
        result = Activator.CreateInstance(type, true);
        CopyFields(value, result, map);
        return true;
    }
}
