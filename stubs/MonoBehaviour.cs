// Stand-in for the engine's script base class and coroutines (MonoBehaviour, Coroutine,
// WaitForSeconds, WaitForEndOfFrame): not the engine; the Host drives them frame by frame.
using System;
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool _awoken, _started;

    // The first step runs at once, as in the engine; the object must be active.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        var co = new Coroutine(this, routine);
        Host.Coroutines.Add(co);
        co.Step();
        return co;
    }

    public void StopAllCoroutines()
    {
        foreach (var co in Host.Coroutines)
            if (co.Owner == this) co.Done = true;
    }
}

public sealed class WaitForSeconds
{
    internal float Seconds;
    public WaitForSeconds(float seconds) { Seconds = seconds; }
}

public sealed class WaitForEndOfFrame { }

// Nested routines are not followed: the scripts do not yield them.
public sealed class Coroutine
{
    internal readonly MonoBehaviour Owner;
    readonly IEnumerator _routine;
    internal bool Done, WaitEndOfFrame;
    int _steppedFrame = -1;
    double _until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        Owner = owner;
        _routine = routine;
    }

    internal bool Alive { get { return !Done && Owner != null && Owner.gameObject.activeInHierarchy; } }

    // Due in the once-a-frame pass: not stepped yet this frame and not waiting.
    internal bool Ready
    {
        get { return !WaitEndOfFrame && _steppedFrame != Time.frameCount && Host.GameTime >= _until - 1e-6; }
    }

    internal void Step()
    {
        _steppedFrame = Time.frameCount;
        try { Done = !_routine.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); Done = true; }
        var wait = Done ? null : _routine.Current as WaitForSeconds;
        if (wait != null) _until = Host.GameTime + wait.Seconds;
        WaitEndOfFrame = !Done && _routine.Current is WaitForEndOfFrame;
    }
}
