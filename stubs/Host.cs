// The host's part, not engine API: stands in for the engine's player loop. It keeps the scene
// table, the assets and the live objects, and runs simulated frames of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static bool MouseButton { get; set; }
    public static bool HasQuit { get; private set; }

    internal static bool AssetMode, QuitPending;
    internal static string PendingScene;
    internal static double GameTime;
    internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
    internal static readonly List<Object> Destroys = new List<Object>();
    internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
    static readonly List<GameObject> _scene = new List<GameObject>();
    static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
    static int _hold;
    static double _fixedTime;

    // It and every object made while build runs are assets: out of the scene, never updated.
    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        AssetMode = true;
        try
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            build(go);
            AddAsset(path, go);
            return go;
        }
        finally { AssetMode = false; }
    }

    public static void AddAsset(string path, Object asset)
    {
        if (asset.name == null) asset.name = path.Substring(path.LastIndexOf('/') + 1);
        Assets[path] = asset;
    }

    public static void Run(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds * 60); i++) Frame();
    }

    public static void Frame()
    {
        Time.frameCount++;
        // Every frame lasts exactly 1/60 s and realtimeSinceStartup follows the frame count,
        // whereas the engine takes these from the clock.
        Time.unscaledDeltaTime = 1f / 60;
        Time.realtimeSinceStartup = Time.frameCount / 60f;
        GameTime += Time.timeScale / 60.0;
        // Inside FixedUpdate, time and deltaTime are those of the fixed step, as in the engine.
        Time.deltaTime = Time.fixedDeltaTime;
        while (_fixedTime + 0.02 <= GameTime + 1e-9)
        {
            _fixedTime += 0.02;
            Time.time = (float)_fixedTime;
            StartAll();
            CallAll("FixedUpdate");
            Physics.Step(0.02f);
        }
        Time.time = (float)GameTime;
        Time.deltaTime = Time.timeScale / 60f;

        StartAll();
        CallAll("Update");
        foreach (var co in Coroutines.ToArray())
            if (co.Alive && co.Ready) co.Step();
        CallAll("LateUpdate");
        Go.Tick();
        foreach (var co in Coroutines.ToArray())
            if (co.Alive && co.WaitEndOfFrame) co.Step();
        Coroutines.RemoveAll(c => !c.Alive);

        while (Destroys.Count > 0)
        {
            var obj = Destroys[0];
            Destroys.RemoveAt(0);
            DestroyNow(obj);
        }
        if (PendingScene != null)
        {
            var name = PendingScene;
            PendingScene = null;
            LoadScene(name);
        }
        if (QuitPending)
        {
            QuitPending = false;
            HasQuit = true;
            PlayerPrefs.Save();
        }
    }

    public static void LoadScene(string name)
    {
        Action build;
        if (name == null || !Scenes.TryGetValue(name, out build))
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the scene table.");
            return;
        }
        foreach (var go in _scene.ToArray())
            if (go.transform.parent == null && !go._dontDestroy) DestroyNow(go);
        // Awake waits until the whole scene is built, so that its fields are wired first.
        _hold++;
        try { build(); }
        finally { _hold--; }
        foreach (var go in _scene.ToArray())
            if (go.transform.parent == null) Wake(go);
        Debug.Log("Scene loaded: " + name);
    }

    internal static GameObject[] SceneObjects() { return _scene.ToArray(); }

    internal static void Register(GameObject go)
    {
        if (!go._asset) _scene.Add(go);
    }

    internal static void Hold(int delta) { _hold += delta; }

    // Awake for behaviours of the subtree that are active for the first time, unless a scene
    // or a clone is being built; coroutines of inactive ones stop.
    internal static void Wake(GameObject go)
    {
        // Only Awake is called here; the engine also calls OnEnable when a behaviour becomes
        // active and OnDisable when it goes inactive.
        if (go._asset) return;
        foreach (var c in go._components.ToArray())
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb._destroyed) continue;
            if (!go.activeInHierarchy) mb.StopAllCoroutines();
            else if (!mb._awoken && _hold == 0)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
        }
        foreach (var child in go.transform._children.ToArray()) Wake(child.gameObject);
    }

    static List<MonoBehaviour> Running()
    {
        var list = new List<MonoBehaviour>();
        foreach (var go in _scene)
            if (go.activeInHierarchy)
                foreach (var c in go._components)
                    if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
        return list;
    }

    static bool Runs(MonoBehaviour mb)
    {
        return mb._awoken && mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy;
    }

    static void StartAll()
    {
        foreach (var mb in Running())
        {
            if (mb._started || !Runs(mb)) continue;
            mb._started = true;
            var routine = Call(mb, "Start") as IEnumerator;
            if (routine != null) mb.StartCoroutine(routine);
        }
    }

    static void CallAll(string method)
    {
        foreach (var mb in Running())
            if (mb._started && Runs(mb)) Call(mb, method);
    }

    // A method by name, public or not, also on base classes; what it throws is logged.
    internal static object Call(MonoBehaviour mb, string name, object arg = null)
    {
        var argc = arg == null ? 0 : 1;
        var key = mb.GetType().FullName + "." + name + argc;
        MethodInfo m;
        if (!_methods.TryGetValue(key, out m))
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var c in t.GetMethods(flags))
                    if (c.Name == name && c.GetParameters().Length <= 1 && (m == null || c.GetParameters().Length == argc)) m = c;
            _methods[key] = m;
        }
        if (m == null) return null;
        try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        catch (ArgumentException e) { Debug.LogException(e); }
        return null;
    }

    static void DestroyNow(Object obj)
    {
        if (obj._destroyed) return;
        var c = obj as Component;
        // Destroying a Transform takes its whole GameObject here, while the engine refuses to
        // destroy a Transform and logs an error.
        var go = c is Transform ? c.gameObject : obj as GameObject;
        if (go != null)
        {
            DestroyTree(go);
            if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
        }
        else if (c != null)
        {
            DestroyComponent(c);
            c.gameObject._components.Remove(c);
        }
        obj._destroyed = true;
    }

    static void DestroyTree(GameObject go)
    {
        foreach (var c in go._components.ToArray()) DestroyComponent(c);
        foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
        go._destroyed = true;
        _scene.Remove(go);
    }

    static void DestroyComponent(Component c)
    {
        var mb = c as MonoBehaviour;
        // Only OnDestroy is called; the engine calls OnDisable first on a behaviour that is
        // enabled and active.
        if (mb != null && mb._awoken) Call(mb, "OnDestroy");
        c._destroyed = true;
    }
}
