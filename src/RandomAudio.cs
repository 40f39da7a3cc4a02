using UnityEngine;

/// <summary>
/// Plays one of its clips at random, e.g. a hit sound; the pitch follows the time scale.
/// </summary>
public class RandomAudio : TimeScaleDependedAudio
{
    [SerializeField] private AudioClip[] _clips;

    public void Play(float volume)
    {
        if (_clips == null || _clips.Length == 0) return;
        AudioSource.PlayOneShot(_clips[Random.Range(0, _clips.Length)], volume);
    }
}
