// Stand-in for the engine's Transform: a parent/child tree with local position, z turn and scale
// composed through the parents as in a 2D scene. Not the engine; just what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    Vector3 _localEuler;
    [NonSerialized] internal Transform _parent;
    [NonSerialized] internal List<Transform> _children = new List<Transform>();

    public Transform parent { get { return _parent; } set { SetParent(value, true); } }

    public void SetParent(Transform value, bool worldPositionStays = true)
    {
        if (value == this) return;
        var pos = position;
        var angle = WorldAngle;
        var scale = lossyScale;
        if (_parent != null) _parent._children.Remove(this);
        _parent = value;
        if (value != null) value._children.Add(this);
        Host.Wake(gameObject);
        if (!worldPositionStays) return;
        position = pos;
        _localEuler.z = angle - ParentAngle;
        var ps = _parent == null ? Vector3.one : _parent.lossyScale;
        localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
    }

    public Transform root { get { return _parent == null ? this : _parent.root; } }
    public int childCount { get { return _children.Count; } }
    public Transform GetChild(int index) { return _children[index]; }

    // A child by name, or by a path of names such as "arm/hand".
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
        {
            Transform next = null;
            foreach (var c in t._children)
                if (c.name == part) { next = c; break; }
            if (next == null) return null;
            t = next;
        }
        return t;
    }

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 lossyScale
    {
        // lossyScale here multiplies the parent and local scales axis by axis and ignores the
        // turns between them. Unity works it out from the world matrix, so it can differ: under a
        // parent scaled (2,1,1), a child turned 90° gets (2,1,1) in this stub but about (1,2,1) in
        // Unity.
        get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
    }

    public Vector3 position
    {
        get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
        set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }

    // Only the z turn composes through the parents: the game is flat.
    public Vector3 eulerAngles
    {
        get { return new Vector3(_localEuler.x, _localEuler.y, Wrap(WorldAngle)); }
        set { _localEuler = new Vector3(value.x, value.y, value.z - ParentAngle); }
    }

    internal float WorldAngle { get { return ParentAngle + _localEuler.z; } }
    float ParentAngle { get { return _parent == null ? 0 : _parent.WorldAngle; } }

    public Vector3 TransformPoint(Vector3 p) { return position + Turn(Vector3.Scale(p, lossyScale), WorldAngle); }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        var d = Turn(p - position, -WorldAngle);
        var s = lossyScale;
        return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
    }

    // Turns v by degrees about z.
    internal static Vector3 Turn(Vector3 v, float degrees)
    {
        var a = degrees * Mathf.Deg2Rad;
        var c = (float)Math.Cos(a);
        var s = (float)Math.Sin(a);
        return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }

    static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
}
