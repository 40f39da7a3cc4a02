using UnityEngine;

/// <summary>
/// Launch power 0..1, shown by stretching the fill along x. A property so tweens can drive it by
/// name.
/// </summary>
public class PowerBar : MonoBehaviour
{
    [SerializeField] private Transform _fill;

    private float _value;

    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            var scale = _fill.localScale;
            scale.x = _value;
            _fill.localScale = scale;
        }
    }

    private void Awake()
    {
        Value = 0;
    }
}
