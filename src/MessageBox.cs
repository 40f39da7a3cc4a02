using System;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's dialog. Lives on an always active object and shows or hides its panel child. A
/// press hides the dialog, then runs the button's action. Uses no time, so it works while paused.
/// </summary>
public class MessageBox : MonoBehaviour
{
    private static MessageBox _instance;

    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _text;
    [SerializeField] private MyButton _okButton;
    [SerializeField] private MyButton _cancelButton;

    private MessageBoxConfig _config;

    private void Awake()
    {
        _instance = this;
        _panel.SetActive(false);
        _okButton.AddOnClickListener(() => Press(_config.OkAction));
        _cancelButton.AddOnClickListener(() => Press(_config.CancelAction));
    }

    private void OnDestroy()
    {
        _okButton.RemoveAllListeners();
        _cancelButton.RemoveAllListeners();
    }

    public static void Show(string text, MessageBoxConfig config)
    {
        var box = _instance;
        box._config = config;
        box._text.text = text;
        box._okButton.Text = config.OkButtonText ?? Sl.GetValue("OK");
        box._cancelButton.Text = config.CancelButtonText ?? Sl.GetValue("Cancel");
        box._cancelButton.gameObject.SetActive(config.IsCancelButton);
        box._panel.SetActive(true);
    }

    private void Press(Action<MessageBox> action)
    {
        _panel.SetActive(false);
        if (action != null) action(this);
    }
}

/// <summary>
/// What a dialog shows and does; the setters return the config so they can be chained.
/// </summary>
public class MessageBoxConfig
{
    private bool _isCancelButton;
    private string _okButtonText;
    private string _cancelButtonText;
    private Action<MessageBox> _okAction;
    private Action<MessageBox> _cancelAction;

    public bool IsCancelButton { get { return _isCancelButton; } }
    // Null means the localised "OK" / "Cancel".
    public string OkButtonText { get { return _okButtonText; } }
    public string CancelButtonText { get { return _cancelButtonText; } }
    public Action<MessageBox> OkAction { get { return _okAction; } }
    public Action<MessageBox> CancelAction { get { return _cancelAction; } }

    public MessageBoxConfig SetCancelButton(bool value)
    {
        _isCancelButton = value;
        return this;
    }

    public MessageBoxConfig SetOkButtonText(string text)
    {
        _okButtonText = text;
        return this;
    }

    public MessageBoxConfig SetCancelButtonText(string text)
    {
        _cancelButtonText = text;
        return this;
    }

    public MessageBoxConfig SetOkAction(Action<MessageBox> action)
    {
        _okAction = action;
        return this;
    }

    public MessageBoxConfig SetCancelAction(Action<MessageBox> action)
    {
        _cancelAction = action;
        return this;
    }
}
