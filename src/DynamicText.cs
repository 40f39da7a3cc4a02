/*
 * Shows an integer on a UI Text and animates changes: setting Value tweens CurrentValue toward it,
 * rewrites the text on each update and can pulse the scale, and both tweens ignore Time.timeScale.
 * Clear sets the number at once with no animation, and Awake calls it, which resets the number to
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DynamicText : MonoBehaviour
{
    public float ChangeTime = 1f;
    public GoEaseType EaseType = GoEaseType.ExpoOut;

    public bool IsScaleChange = true;
    public float ScaleChangeTime = 0.5f;
    public float ScaleChangeValue = 1.25f;

    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;

            if (!_inited)
                return;

            // Killing the running tween lets a new value restart the count from wherever
            // CurrentValue has reached.
            Go.killAllTweensWithTarget(this);

            Go.to(this, ChangeTime, new GoTweenConfig()
                .intProp("CurrentValue", _value)
                .setEaseType(EaseType)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                .onUpdate(tween =>
                {
                    _text.text = CurrentValue.ToString();
                }));

            if (!IsScaleChange)
                return;

            Go.killAllTweensWithTarget(transform);

            // Each leg takes a quarter of ScaleChangeTime and the ping-pong returns to the
            // original scale, so 0.5 gives 0.125 s up to 1.25x and 0.125 s back.
            Go.to(transform, ScaleChangeTime * 0.25f, new GoTweenConfig()
                .scale(_originScale * ScaleChangeValue)
                .setIterations(2, GoLoopType.PingPong)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
    }

    public int CurrentValue { get; set; }

    private bool _inited;

    private int _value;
    private Text _text;

    private Vector3 _originScale;

    protected void Awake()
    {
        _originScale = transform.localScale;

        _text = GetComponent<Text>();

        _inited = true;

        Clear();
    }

    protected void OnDestroy()
    {
        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(transform);
    }

    public void Clear(int value = 0)
    {
        _value = value;

        CurrentValue = _value;

        if (!_inited)
            return;

        _text.text = _value.ToString();
    }
}
