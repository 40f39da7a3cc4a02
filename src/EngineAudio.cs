/*
 * Drives an engine sound's pitch from a 0–1 input scaled by the time scale, and mutes it by
 * zeroing the volume captured in Awake.
 */
using UnityEngine;

public class EngineAudio : TimeScaleDependedAudio
{
    public float MaxPitch = 5f;

    public float Value
    {
        get
        {
            return _pitch;
        }
        set
        {
            // Maps the clamped input onto 1..MaxPitch, so 0.5 with MaxPitch 5 gives 3; the getter
            // returns this pitch, not the input.
            _pitch = 1f + Mathf.Clamp01(value) * (MaxPitch - 1f);
        }
    }

    public bool IsMuted
    {
        get
        {
            return _mute;
        }
        set
        {
            _mute = value;

            AudioSource.volume = _mute ? 0f : _volume;
        }
    }

    private float _volume;
    private bool _mute;

    private float _pitch = 1f;

    protected override void Awake()
    {
        base.Awake();

        _volume = AudioSource.volume;
    }

    protected override void Update()
    {
        // Writes the pitch only when it differs, so slow motion lowers it in step with
        // Time.timeScale.
        if (AudioSource.pitch != Time.timeScale * _pitch)
        {
            AudioSource.pitch = Time.timeScale * _pitch;
        }
    }
}
