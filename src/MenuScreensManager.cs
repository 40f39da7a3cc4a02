/*
 * Shows one menu screen at a time and keeps a most-recent-first history so the back button can
 * step back through earlier screens. Show<T> finds the screen whose exact runtime type is T, hides
 * the current screen and puts the new one at the head of the history. ShowPrevious drops the head
 * and shows the next entry. After each switch, CheckForBackground fades the white backdrop and
 * slides the back button in or out together, following the new screen's IsShowBackground flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreensManager : MonoBehaviour {

	public static MenuScreensManager Instanse { get; private set; }

	BaseMenuScreen _current;
	List<BaseMenuScreen> _history = new List<BaseMenuScreen>();
	Vector3 _backButtonPosition;

	[SerializeField] SpriteRenderer _whiteBack;
	[SerializeField] Button _backButton;
	[SerializeField] BaseMenuScreen[] _screens;
	[SerializeField] float _showTime = 0.5f;
	[Range(0f, 1f)][SerializeField] float _backAlpha = 0.8f;

	void Awake () {
		Instanse = this;
		_backButton.gameObject.SetActive(false);
		_backButton.onClick.AddListener(ShowPrevious);
		for (int screeni = 0; screeni < _screens.Length; screeni++)
			_screens[screeni].gameObject.SetActive(false);
	}

	void Start() {
		// Records the button's laid-out position, then parks it 500 units to the right;
		// CheckForBackground tweens between these two points.
		_backButtonPosition = _backButton.transform.position;
		_backButton.transform.position = _backButtonPosition + Vector3.right * 500f;
	}

	void OnDestroy () {
		_backButton.onClick.RemoveAllListeners();
	}

	public void Show<T> () where T : BaseMenuScreen {
		BaseMenuScreen toShow = null;
		for (int screeni = 0; screeni < _screens.Length; screeni++) {
			// Matches the exact type only, so a subclass of T is never picked.
			if (_screens[screeni].GetType() != typeof(T))
				continue;
			toShow = _screens[screeni];
			break;
		}

		// Asking for the screen already on display changes nothing, including the history.
		if (toShow == null || toShow == _current)
			return;

		if (_current != null)
			_current.Hide(_showTime);

		_current = toShow;
		_current.Show(_showTime);
		CheckForBackground(_current);

		_history.Insert(0, _current);
	}

	public void ShowPrevious () {
		// The head of the history is always the current screen, so at least two entries are needed
		// to go back.
		if (_history.Count <= 1)
			return;

		_history.RemoveAt(0);

		if (_current != null)
			_current.Hide(_showTime);

		_current = _history[0];
		_current.Show(_showTime);
		CheckForBackground(_current);
	}

	void CheckForBackground (BaseMenuScreen screen) {
		// Stops any running fade or slide so the new tweens start from the current values instead
		// of competing with older ones.
		Go.killAllTweensWithTarget (_whiteBack);
		Go.killAllTweensWithTarget (_backButton.transform);

		// Acts only when the background state changes; the active flag of the white sprite stands
		// for that state, and an alpha short of full for a fade-in that is still due.
		if (screen.IsShowBackground && (!_whiteBack.gameObject.activeSelf || _whiteBack.color.a < _backAlpha)) {
			_whiteBack.gameObject.SetActive(true);
			Go.to (_whiteBack,
				_showTime,
				new GoTweenConfig()
					.colorProp ("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, _backAlpha))
					.setEaseType (GoEaseType.CubicOut)
					.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate));

			_backButton.gameObject.SetActive(true);
			Go.to (_backButton.transform,
				_showTime,
				new GoTweenConfig()
					.position(_backButtonPosition)
					.setEaseType (GoEaseType.BackOut)
					.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate));
		}
		else if (!screen.IsShowBackground && _whiteBack.gameObject.activeSelf) {
			Go.to (_whiteBack,
				_showTime,
				new GoTweenConfig()
					.colorProp ("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, 0f))
					.setEaseType (GoEaseType.CubicOut)
					.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
					.onComplete((tween) => {
						_whiteBack.gameObject.SetActive(false);
					}));

			Go.to (_backButton.transform,
				_showTime,
				new GoTweenConfig()
					.position(_backButtonPosition + Vector3.right * 500f)
					.setEaseType (GoEaseType.BackOut)
					.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
					.onComplete((tween) => {
						_backButton.gameObject.SetActive(false);
					}));
		}
	}
}
