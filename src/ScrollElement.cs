using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a list: an item named after its object, its shown text and price, and a lock while
/// not bought. The price is shown only with the lock.
/// </summary>
[RequireComponent(typeof(Button))]
public class ScrollElement : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private Text _priceText;
    [SerializeField] private GameObject _lock;
    [SerializeField] private float _height = 60f;

    private int _price;

    // The object's name, so the row can be found by the item's name.
    public string Name { get { return name; } set { name = value; } }
    public string Text { get { return _text.text; } set { _text.text = value; } }

    public int Price
    {
        get { return _price; }
        set
        {
            _price = value;
            _priceText.text = value.ToString();
        }
    }

    public bool IsLocked
    {
        get { return _lock.activeSelf; }
        set
        {
            _lock.SetActive(value);
            _priceText.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Makes a copy beside this one, index rows below it, that passes clicks on its button to click.
    /// </summary>
    public ScrollElement Clone(int index, Action<ScrollElement> click)
    {
        var element = Instantiate(this);
        element.transform.parent = transform.parent;
        element.transform.localPosition = transform.localPosition + Vector3.down * _height * index;
        element.GetComponent<Button>().onClick.AddListener(() => click(element));
        return element;
    }
}
