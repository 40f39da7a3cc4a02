using UnityEngine;

/// <summary>
/// A sound whose pitch follows Time.timeScale, so it slows down with slow motion.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class TimeScaleDependedAudio : MonoBehaviour
{
    public AudioSource AudioSource { get; private set; }

    protected virtual void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }

    protected virtual void Update()
    {
        if (AudioSource.pitch != Time.timeScale) AudioSource.pitch = Time.timeScale;
    }
}
