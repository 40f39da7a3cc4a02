// Stands in for the GoKit tween library the scripts call (Go, GoTween, GoTweenChain, GoTweenConfig
// and its enums): a small working replacement written from those calls. Tweens advance in Go.Tick,
// which the Host calls once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only seven of GoKit's ease types are listed, in another order, so their numeric values differ
/// from GoKit's enum.
/// </summary>
public enum GoEaseType { Linear, QuadIn, CubicOut, ExpoIn, ExpoOut, BackIn, BackOut }
public enum GoLoopType { RestartFromBeginning, PingPong }
/// <summary>
/// GoKit also has LateUpdate and FixedUpdate update types; here every tween steps once a frame in
/// Go.Tick, which the Host calls after LateUpdate, and TimeScaleIndependentUpdate only picks
/// unscaled time.
/// </summary>
public enum GoUpdateType { Update, TimeScaleIndependentUpdate }
/// <summary>
/// GoKit's DontAddCurrentProperty rule is missing here.
/// </summary>
public enum GoDuplicatePropertyRuleType { None, RemoveRunningProperty }
public enum GoLogLevel { Info, Warn }

public static class Go
{
    public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;
    public static GoLogLevel logLevel = GoLogLevel.Warn;

    private static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        Add(tween);
        return tween;
    }

    public static GoTween from(object target, float duration, GoTweenConfig config) { return to(target, duration, config.setIsFrom()); }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (var tween in tweensWithTarget(target, false))
            _tweens.Remove(tween);
    }

    // traverseCollections: also the tweens inside playing chains.
    public static List<GoTween> tweensWithTarget(object target, bool traverseCollections)
    {
        var list = new List<GoTween>();
        foreach (var tween in _tweens)
        {
            var goTween = tween as GoTween;
            var chain = tween as GoTweenChain;
            if (goTween != null && ReferenceEquals(goTween.Target, target))
                list.Add(goTween);
            else if (chain != null && traverseCollections)
                list.AddRange(chain.TweensWithTarget(target));
        }
        return list;
    }

    internal static void Add(AbstractGoTween tween)
    {
        if (_tweens.Contains(tween))
            return;
        var goTween = tween as GoTween;
        if (goTween != null && duplicatePropertyRule == GoDuplicatePropertyRuleType.RemoveRunningProperty)
        {
            // A tween left with nothing to animate is dropped without its complete handler.
            foreach (var running in tweensWithTarget(goTween.Target, false))
                if (running.RemovePropertiesOf(goTween))
                    _tweens.Remove(running);
        }
        _tweens.Add(tween);
    }

    internal static void Remove(AbstractGoTween tween) { _tweens.Remove(tween); }

    internal static void Tick()
    {
        foreach (var tween in _tweens.ToArray())
        {
            // Skips tweens killed by a callback earlier in this frame.
            if (!_tweens.Contains(tween))
                continue;
            var dt = tween.UpdateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            try
            {
                if (tween.Step(dt) >= 0f)
                    _tweens.Remove(tween);
            }
            catch (Exception ex)
            {
                _tweens.Remove(tween);
                Debug.LogException(ex);
            }
        }
    }
}

public abstract class AbstractGoTween
{
    internal GoUpdateType UpdateType { get; set; }
    internal Action<AbstractGoTween> OnComplete { get; set; }

    // Advances by dt; returns the time left over once finished, or -1 while running.
    internal abstract float Step(float dt);
}

public class GoTween : AbstractGoTween
{
    private readonly float _duration;
    private readonly GoTweenConfig _config;
    private readonly List<GoTweenProperty> _properties;
    private float _elapsed;
    private int _iterationsStarted;
    private bool _started;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        Target = target;
        _duration = duration;
        _config = config;
        _properties = new List<GoTweenProperty>(config.Properties);
        foreach (var property in _properties)
            property.Bind(target);
        UpdateType = config.UpdateType;
        OnComplete = config.OnComplete;
    }

    internal object Target { get; private set; }

    // Returns true when this tween lost its last property to other.
    internal bool RemovePropertiesOf(GoTween other)
    {
        var removed = _properties.RemoveAll(p => other._properties.Exists(q => q.Name == p.Name));
        if (removed > 0 && Go.logLevel == GoLogLevel.Info)
            Debug.Log(string.Format("Go: {0} running propert(ies) of {1} taken over", removed, Target));
        return removed > 0 && _properties.Count == 0;
    }

    internal override float Step(float dt)
    {
        // Unity null rule: a destroyed target drops the tween without callbacks.
        if (Target is UnityEngine.Object && (UnityEngine.Object)Target == null)
            return dt;
        _elapsed += dt;
        var run = _elapsed - _config.Delay;
        if (run < 0f)
            return -1f;
        if (!_started)
        {
            _started = true;
            foreach (var property in _properties)
                property.Prepare(Target, _config.IsFrom);
        }

        // One iteration is one pass over the duration; -1 iterations run forever.
        var iterations = _config.Iterations;
        var done = _duration <= 0f || (iterations >= 0 && run >= _duration * iterations);
        var iteration = done ? Math.Max(iterations - 1, 0) : (int)(run / _duration);
        var position = done ? 1f : run / _duration - iteration;
        while (_iterationsStarted <= iteration)
        {
            _iterationsStarted++;
            if (_config.OnIterationStart != null)
                _config.OnIterationStart(this);
        }
        if (_config.LoopType == GoLoopType.PingPong && iteration % 2 == 1)
            position = 1f - position;

        var eased = position <= 0f || position >= 1f ? position : Ease(_config.EaseType, position);
        foreach (var property in _properties.ToArray())
            property.Apply(Target, eased);
        if (_config.OnUpdate != null)
            _config.OnUpdate(this);
        if (!done)
            return -1f;
        if (OnComplete != null)
            OnComplete(this);
        return _duration <= 0f ? run : run - _duration * iterations;
    }

    private static float Ease(GoEaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case GoEaseType.QuadIn: return t * t;
            case GoEaseType.CubicOut: t -= 1f; return t * t * t + 1f;
            case GoEaseType.ExpoIn: return (float)Math.Pow(2, 10 * (t - 1));
            case GoEaseType.ExpoOut: return 1f - (float)Math.Pow(2, -10 * t);
            case GoEaseType.BackIn: return t * t * ((s + 1f) * t - s);
            case GoEaseType.BackOut: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            default: return t;
        }
    }
}

/// <summary>Tweens and delays played one after another.</summary>
public class GoTweenChain : AbstractGoTween
{
    private readonly List<GoTween> _items = new List<GoTween>();
    private int _current;

    /// <summary>
    /// Takes only a GoTween, where GoKit's chain also appends other chains and flows.
    /// </summary>
    public GoTweenChain append(GoTween tween) { _items.Add(tween); return this; }
    public GoTweenChain appendDelay(float delay) { return append(new GoTween(null, delay, new GoTweenConfig())); }
    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { OnComplete = onComplete; }
    public void play() { Go.Add(this); }
    public void destroy() { Go.Remove(this); }

    internal List<GoTween> TweensWithTarget(object target)
    {
        return _items.FindAll(t => ReferenceEquals(t.Target, target));
    }

    internal override float Step(float dt)
    {
        // Time left over by a finished item goes on to the next one.
        while (_current < _items.Count)
        {
            dt = _items[_current].Step(dt);
            if (dt < 0f)
                return -1f;
            _current++;
        }
        if (OnComplete != null)
            OnComplete(this);
        return dt;
    }
}

public class GoTweenConfig
{
    // Read by GoTween.
    internal readonly List<GoTweenProperty> Properties = new List<GoTweenProperty>();
    internal float Delay;
    internal GoEaseType EaseType;
    internal int Iterations = 1;
    internal GoLoopType LoopType;
    internal GoUpdateType UpdateType;
    internal bool IsFrom;
    internal Action<AbstractGoTween> OnIterationStart, OnUpdate, OnComplete;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add("position", endValue, isRelative); }
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add("localPosition", endValue, isRelative); }
    public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add("localScale", endValue, isRelative); }
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
    public GoTweenConfig addTweenProperty(GoTweenProperty property) { Properties.Add(property); return this; }

    public GoTweenConfig setDelay(float delay) { Delay = delay; return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { EaseType = easeType; return this; }
    public GoTweenConfig setUpdateType(GoUpdateType updateType) { UpdateType = updateType; return this; }
    public GoTweenConfig setIsFrom() { IsFrom = true; return this; }
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { Iterations = iterations; LoopType = loopType; return this; }

    public GoTweenConfig onIterationStart(Action<AbstractGoTween> handler) { OnIterationStart = handler; return this; }
    public GoTweenConfig onUpdate(Action<AbstractGoTween> handler) { OnUpdate = handler; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> handler) { OnComplete = handler; return this; }

    private GoTweenConfig Add(string name, object endValue, bool isRelative)
    {
        return addTweenProperty(new GoTweenProperty(name, endValue, isRelative));
    }
}

/// <summary>
/// A property or field found by name on the target (float, int, Vector3 or Color). Relative: the
/// end is the start plus the value. From: runs from the value to what the target holds when the
/// tween starts.
/// </summary>
public class GoTweenProperty
{
    private object _value;
    private MemberInfo _member;
    private object _start;
    private object _end;

    public GoTweenProperty(string name, object value, bool isRelative)
    {
        Name = name;
        _value = value;
        IsRelative = isRelative;
    }

    public string Name { get; private set; }
    public bool IsRelative { get; private set; }

    internal void Bind(object target)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); type != null && _member == null; type = type.BaseType)
            _member = (MemberInfo)type.GetProperty(Name, flags) ?? type.GetField(Name, flags);
        if (_member == null)
            throw new ArgumentException(string.Format("Go: {0} has no property or field '{1}'", target.GetType().Name, Name));
        var property = _member as PropertyInfo;
        var memberType = property != null ? property.PropertyType : ((FieldInfo)_member).FieldType;
        if (memberType.IsPrimitive)
            _value = Convert.ChangeType(_value, memberType);
    }

    internal void Prepare(object target, bool isFrom)
    {
        var current = Get(target);
        var other = IsRelative ? Mix(current, _value, 1f, 1f) : _value;
        _start = isFrom ? other : current;
        _end = isFrom ? current : other;
    }

    internal void Apply(object target, float t)
    {
        var value = Mix(_start, _end, 1f - t, t);
        var property = _member as PropertyInfo;
        if (property != null)
            property.SetValue(target, value);
        else
            ((FieldInfo)_member).SetValue(target, value);
    }

    private object Get(object target)
    {
        var property = _member as PropertyInfo;
        return property != null ? property.GetValue(target) : ((FieldInfo)_member).GetValue(target);
    }

    // a * ka + b * kb, per component.
    private static object Mix(object a, object b, float ka, float kb)
    {
        // Only float, int, Vector3 and Color are handled, and any other member type fails the
        // Color cast, while GoKit tweens further types such as Vector2 through its own property
        // classes.
        if (a is float)
            return (float)a * ka + (float)b * kb;
        if (a is int)
            return Mathf.RoundToInt((int)a * ka + (int)b * kb);
        if (a is Vector3)
        {
            Vector3 u = (Vector3)a, v = (Vector3)b;
            return new Vector3(u.x * ka + v.x * kb, u.y * ka + v.y * kb, u.z * ka + v.z * kb);
        }
        Color c = (Color)a, d = (Color)b;
        return new Color(c.r * ka + d.r * kb, c.g * ka + d.g * kb, c.b * ka + d.b * kb, c.a * ka + d.a * kb);
    }
}

public class ColorTweenProperty : GoTweenProperty
{
    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) { }
}
