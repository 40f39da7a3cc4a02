using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge with a count, e.g. of items the player can now buy; hidden while the count is 0.
/// </summary>
public class Indicator : MonoBehaviour
{
    [SerializeField] private Text _text;

    private int _value;

    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;
            _text.text = value.ToString();
            gameObject.SetActive(value > 0);
        }
    }
}
