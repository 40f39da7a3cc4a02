using UnityEngine;

/// <summary>
/// The one music source, kept across scene loads, playing the menu music in a loop.
/// </summary>
public static class MusicManager
{
    private static AudioSource _source;

    public static void Init()
    {
        if (_source == null)
        {
            var go = new GameObject("Music");
            Object.DontDestroyOnLoad(go);
            _source = go.AddComponent<AudioSource>();
            _source.clip = Resources.Load<AudioClip>("Music/Menu");
            _source.loop = true;
        }

        // Cancels a fade-out in progress; music already playing goes on undisturbed.
        Go.killAllTweensWithTarget(_source);
        _source.volume = 1f;
        if (!_source.isPlaying) _source.Play();
    }

    public static void StopMusic(bool smoothly)
    {
        if (_source == null) return;
        Go.killAllTweensWithTarget(_source);
        if (!smoothly)
        {
            _source.Stop();
            return;
        }

        Go.to(_source, 1f, new GoTweenConfig()
            .floatProp("volume", 0f)
            .setEaseType(GoEaseType.Linear)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => _source.Stop()));
    }
}
