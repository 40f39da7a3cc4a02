// Stand-in for the engine's object model (Object, GameObject, Component, Behaviour, ScriptableObject):
// not the engine; just enough for the scripts to run.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    [NonSerialized] internal bool _destroyed;
    string _name;

    public virtual string name { get { return _name; } set { _name = value; } }

    // Unity's null rule: a destroyed object equals null and is false as a bool.
    internal static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
    public static bool operator ==(Object a, Object b)
    {
        if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !IsNull(o); }
    /// <summary>
    /// Compares references only, so a destroyed object is not Equals(null) here, while Unity's
    /// Equals applies the same null rule as ==.
    /// </summary>
    public override bool Equals(object o) { return ReferenceEquals(this, o); }
    public override int GetHashCode() { return base.GetHashCode(); }
    /// <summary>
    /// Gives the short type name, where Unity prints the full one, such as UnityEngine.GameObject.
    /// </summary>
    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

    // Takes effect at the end of the frame.
    public static void Destroy(Object obj)
    {
        if ((object)obj != null) Host.Destroys.Add(obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
        var c = target as Component;
        var go = c != null ? c.gameObject : (GameObject)target;
        go.transform.root.gameObject._dontDestroy = true;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        var all = FindObjectsOfType<T>();
        return all.Length > 0 ? all[0] : null;
    }

    // Components of T on live, active scene objects; never assets.
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var found = new List<T>();
        foreach (var go in Host.SceneObjects())
            if (go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
        return found.ToArray();
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        // Calls no Awake or OnEnable on the new instance, which Unity's CreateInstance does.
        return (T)Activator.CreateInstance(typeof(T), true);
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> _components = new List<Component>();
    internal bool _asset, _dontDestroy;
    bool _active = true;

    public GameObject(string name)
    {
        this.name = name;
        _asset = Host.AssetMode;
        var t = new Transform();
        t._gameObject = this;
        _components.Add(t);
        Host.Register(this);
    }

    public Transform transform { get { return (Transform)_components[0]; } }
    public bool activeSelf { get { return _active; } }
    public bool activeInHierarchy
    {
        get { var p = transform.parent; return _active && (p == null || p.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        if (_active == value) return;
        _active = value;
        Host.Wake(this);
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var needed in req.Types)
                if (needed != null && GetComponent(needed) == null)
                    AddComponent(needed == typeof(Collider) ? typeof(BoxCollider) : needed);
        var c = (Component)Activator.CreateInstance(type, true);
        c._gameObject = this;
        _components.Add(c);
        Host.Wake(this);
        return c;
    }

    public Component GetComponent(Type type)
    {
        foreach (var c in _components)
            if (type.IsInstanceOfType(c) && !c._destroyed) return c;
        return null;
    }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

    public T[] GetComponents<T>()
    {
        var list = new List<T>();
        foreach (var c in _components)
            if (c is T && !c._destroyed) list.Add((T)(object)c);
        return list.ToArray();
    }

    // Depth first from this object; inactive objects are skipped unless asked for.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        Collect(transform, list, includeInactive);
        return list.ToArray();
    }

    static void Collect<T>(Transform t, List<T> list, bool includeInactive)
    {
        if (!includeInactive && !t.gameObject.activeInHierarchy) return;
        foreach (var c in t.gameObject._components)
            if (c is T && !c._destroyed) list.Add((T)(object)c);
        foreach (var child in t._children) Collect(child, list, includeInactive);
    }

    public T GetComponentInParent<T>()
    {
        // Inactive objects are searched too, while Unity's GetComponentInParent by default skips
        // components on inactive objects.
        for (var t = transform; t != null; t = t.parent)
        {
            var c = t.gameObject.GetComponent<T>();
            if (c != null) return c;
        }
        return default(T);
    }

    // Calls the method, public or not, on every enabled MonoBehaviour here; no receiver = nothing.
    public void SendMessage(string methodName, object value = null)
    {
        // With no receiver nothing is logged, while Unity's default
        // SendMessageOptions.RequireReceiver logs an error.
        foreach (var c in _components.ToArray())
        {
            var mb = c as MonoBehaviour;
            if (mb != null && !mb._destroyed && mb.enabled) Host.Call(mb, methodName, value);
        }
    }

    // By name anywhere, or by a path of names; a leading '/' anchors the path at a scene root.
    public static GameObject Find(string path)
    {
        var rooted = path.StartsWith("/");
        var names = path.TrimStart('/').Split(new[] { '/' }, 2);
        foreach (var go in Host.SceneObjects())
        {
            if (go.name != names[0] || !go.activeInHierarchy || rooted && go.transform.parent != null) continue;
            var t = names.Length == 1 ? go.transform : go.transform.Find(names[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }
}

public class Component : Object
{
    [NonSerialized] internal GameObject _gameObject;

    public GameObject gameObject { get { return _gameObject; } }
    public Transform transform { get { return _gameObject.transform; } }
    public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }

    public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
    public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain flag: setting it calls no OnEnable or OnDisable, which Unity does.
    /// </summary>
    public bool enabled { get; set; } = true;
}
