/*
 * Each pointer callback from the UI event system invokes one multicast delegate built up by the
 * matching Add...Listener method. RemoveAllListeners resets all four at once. The Text property
 * reads and writes the serialized label directly.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that tells listeners about press, click, enter and exit. Press and click are ignored
/// while it is disabled; enter and exit always pass.
/// </summary>
public class MyButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Text _text;
    /// <summary>
    /// This is read when each press or click arrives, so a change to IsEnabled applies from the
    /// next event with no change to the listeners.
    /// </summary>
    [SerializeField] private bool _isEnabled = true;

    /// <summary>
    /// Each field holds every action added so far, in the order added; an action added twice runs
    /// twice.
    /// </summary>
    private Action _onClick;
    private Action _onDown;
    private Action _onEnter;
    private Action _onExit;

    /// <summary>
    /// _text must be assigned in the Inspector, or reading or writing Text throws
    /// NullReferenceException.
    /// </summary>
    public string Text { get { return _text.text; } set { _text.text = value; } }
    public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; } }

    public void AddOnClickListener(Action action) { _onClick += action; }
    public void AddOnDownListener(Action action) { _onDown += action; }
    public void AddOnEnterListener(Action action) { _onEnter += action; }
    public void AddOnExitListener(Action action) { _onExit += action; }

    public void RemoveAllListeners()
    {
        // Setting a field to null drops every action added through the matching method.
        _onClick = null;
        _onDown = null;
        _onEnter = null;
        _onExit = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The delegate is null until a listener is added or after RemoveAllListeners, hence the
        // check.
        if (_isEnabled && _onDown != null) _onDown();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isEnabled && _onClick != null) _onClick();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_onEnter != null) _onEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_onExit != null) _onExit();
    }
}
