using System;
using System.Collections.Generic;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public enum WindowType
{
    Props,
    Vehicles
}

/// <summary>
/// A pop-up list of the props or the vehicles, made from copies of a template row.
/// </summary>
public class Window : MonoBehaviour
{
    private const string None = "None";

    [SerializeField] private ScrollElement _template;
    [SerializeField] private Button _closeButton;

    private ScrollElement[] _elements;
    private WindowType _type;

    public event Action<WindowType, ScrollElement> ElementClick;

    public bool IsVisible { get { return gameObject.activeSelf; } }

    /// <summary>
    /// Makes count rows, the most a list can show, and hides the window.
    /// </summary>
    public void Init(int count)
    {
        _template.gameObject.SetActive(false);
        _elements = new ScrollElement[count];
        for (var i = 0; i < count; i++)
            _elements[i] = _template.Clone(i, OnElementClick);
        _closeButton.onClick.AddListener(Hide);
        Hide();
    }

    public void Show(WindowType type, Vector3 position)
    {
        _type = type;
        var names = new List<string>(type == WindowType.Props ? App.PropNames : App.VehicleNames);
        var prices = new List<int>(type == WindowType.Props ? App.PropPrices : App.VehiclePrices);
        // The vehicle list starts with a free "None", which takes the vehicle away.
        if (type == WindowType.Vehicles)
        {
            names.Insert(0, None);
            prices.Insert(0, 0);
        }

        for (var i = 0; i < _elements.Length; i++)
        {
            var element = _elements[i];
            element.gameObject.SetActive(i < names.Count);
            if (i >= names.Count) continue;
            element.Name = names[i];
            element.Text = names[i] == None ? Sl.GetValue(None) : names[i];
            element.Price = prices[i];
            element.IsLocked = names[i] != None && !App.UserData.GetItemBuyStatus(names[i]);
        }

        transform.position = position;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnElementClick(ScrollElement element)
    {
        if (ElementClick != null) ElementClick(_type, element);
    }
}
