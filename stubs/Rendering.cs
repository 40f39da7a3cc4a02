// Stand-in for the engine's rendering, sound and particle components: they keep state only
// (nothing is drawn or heard). Not the engine; just what the scripts call.
using System;

namespace UnityEngine;

public class SpriteRenderer : Component
{
    public Color color { get; set; } = Color.white;
}

// Orthographic projection on a fixed 1280x720 screen; the camera's z turn is ignored.
public class Camera : Behaviour
{
    const float Width = 1280, Height = 720;

    public float orthographicSize { get; set; } = 5f;
    public float aspect { get { return Width / Height; } }

    public Vector3 WorldToScreenPoint(Vector3 p)
    {
        var d = p - transform.position;
        return new Vector3(Width * 0.5f * (1 + d.x / (orthographicSize * aspect)),
            Height * 0.5f * (1 + d.y / orthographicSize), d.z);
    }
}

public class CanvasGroup : Component
{
    public float alpha { get; set; } = 1f;
}

public static class Gizmos
{
    public static Color color { get; set; }
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public class AudioClip : Object
{
    public float length { get; private set; }

    // A blank clip of the given length in seconds.
    public static AudioClip Create(string name, float seconds) { return new AudioClip { name = name, length = seconds }; }
}

// Plays in real (unscaled) time: isPlaying stays true until the clip's length has passed.
public class AudioSource : Behaviour
{
    [NonSerialized] bool _playing;
    [NonSerialized] float _startedAt;

    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public float pitch { get; set; } = 1f;
    public float pan { get; set; }
    public bool loop { get; set; }

    public bool isPlaying
    {
        get { return _playing && clip != null && (loop || Time.realtimeSinceStartup - _startedAt < clip.length); }
    }

    public void Play()
    {
        _playing = true;
        _startedAt = Time.realtimeSinceStartup;
    }

    public void Stop() { _playing = false; }

    public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
}

// Counts what is emitted; nothing is simulated.
public class ParticleSystem : Component
{
    public int EmittedCount { get; private set; }
    public void Emit(int count) { EmittedCount += count; }
}
