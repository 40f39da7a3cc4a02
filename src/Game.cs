/*
 * Runs one dismount round in the game scene. It sets up the level, the chosen vehicle, the props
 * and the doll pose, then launches with the power bar. Once the doll stops it counts down to the
 * end and stores the score, goal progress and replay data. Pose index, prop names and vehicle name
 * are static, so they survive the scene reload that the Reset click triggers and are cleared only
 * by Clear. The play button's click handler picks between leaving props mode, launching and
 * reloading, based on _propsMode and the doll's IsSimulating. Doll move events start and cancel
 * the EndCountDown coroutine, and Update forces it after 30 seconds.
 */
using System.Collections;
using System.Linq;
using ReplaySystem;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class Game : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the most recently woken Game.
    /// </summary>
    public static Game Instanse { get; private set; }
    public ReplayManager ReplayManager { get { return _replayManager; } }
    public Vehicle Vehicle { get; private set; }
    public ScorePanel ScorePanel { get { return _scorePanel; } }
    /// <summary>
    /// Reads the on-screen coin counter. Setting it updates the counter and saves the coin total at
    /// once, so a purchase in WindowOnElementClick persists right away.
    /// </summary>
    public int Coins
    {
        get { return _coinsText.Value; }
        set
        {
            _coinsText.Value = value;
            App.UserData.Coins.SetAndSave(value);
        }
    }
    public Goal Goal { get; private set; }
    public Level Level { get; private set; }

    [Space(10), SerializeField] private Doll _doll;
    [SerializeField] private CameraFollow _cameraFollow;
    [SerializeField] private ReplayManager _replayManager;

    [Space(10), SerializeField] private ScorePanel _scorePanel;
    [SerializeField] private Text _tipText;
    [SerializeField] private MyButton _playButton;
    [SerializeField] private MyButton _ejectButton;
    [SerializeField] private PowerBar _powerBar;
    [SerializeField] private Button _prevButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private Button _propsButton;
    [SerializeField] private Text _propsTitle;
    [SerializeField] private Button _vehicleButton;
    [SerializeField] private Window _window;
    [SerializeField] private Text _endCountText;
    [SerializeField] private SpriteRenderer _white;
    [SerializeField] private EndScreen _endScreen;
    [SerializeField] private GoalPanel _goalPanel;
    [SerializeField] private DynamicText _coinsText;
    [SerializeField] private Button _pauseButton;
    [SerializeField] private Button _replayButton;
    [SerializeField] private Indicator _newVehiclesIndicator;
    [SerializeField] private Indicator _newPropsIndicator;

    [Space(10), SerializeField] private AudioClip _fireworksSound;

    /// <summary>
    /// Static, so the chosen pose carries over when the scene reloads through Loading.Load("Game").
    /// Clear resets it before the menu loads.
    /// </summary>
    private static int _poseIndex;
    private static string[] _propNames;
    private static string _vehicleName;

    /// <summary>
    /// Static real-time mark of the last teardown, 0 at app start. Each OnDestroy adds the time
    /// elapsed since this mark to PlayedTime.
    /// </summary>
    private static float _lastTime;

    /// <summary>
    /// Poses used when there is no active vehicle; an active vehicle supplies its own Poses
    /// instead.
    /// </summary>
    private DollPose[] _poses;

    /// <summary>
    /// True while props are being placed. The play button then acts as Done, and the press, enter
    /// and exit handlers ignore input.
    /// </summary>
    private bool _propsMode;
    private PropPlaceholder _propPlaceholder;
    private Prop[] _props;

    /// <summary>
    /// Set when the countdown finishes; after that, doll move events no longer start or cancel
    /// countdowns.
    /// </summary>
    private bool _completed;

    private AudioSource _audio;

    private float _startTime;
    /// <summary>
    /// Set when Update forces the countdown after the time limit, so move events can no longer stop
    /// or restart it.
    /// </summary>
    private bool _timeIsOver;

    private void Awake()
    {
        Instanse = this;

        _audio = GetComponent<AudioSource>();

        App.Init();

        // Seeds Unity's Random from the frame count so the random calls in this round vary between
        // loads.
        Random.seed = Time.frameCount;

        _poses = Resources.LoadAll<DollPose>("Poses/NoVehicle/");

        // A goal index past the end of App.Goals means no goal remains. Goal stays null, and the
        // goal panel shows its completed text.
        Goal = App.UserData.GoalIndex.Value < App.Goals.Count ? App.Goals[App.UserData.GoalIndex.Value] : null;

        // Restores normal game speed whatever speed the previous scene left.
        Time.timeScale = 1;

        MusicManager.Init();
        MusicManager.StopMusic(false);
    }

    private void Start()
    {
        _endCountText.gameObject.SetActive(false);
        _white.gameObject.SetActive(false);
        _endScreen.gameObject.SetActive(false);

        _replayButton.gameObject.SetActive(false);

        // Uses a Level already placed in the scene if there is one; otherwise it instantiates the
        // prefab named by App.CurrentLevelName.
        Level = FindObjectOfType<Level>() ?? Instantiate(Resources.Load<Level>("Levels/" + App.CurrentLevelName));
        Level.transform.parent = transform;
        Level.SetPropPlaceholdersVisibility(false);

        // Created only on the first load of a round, sized to this level's placeholder count, and
        // kept across reloads. Entry i belongs to placeholder i.
        if (_propNames == null)
            _propNames = new string[Level.PropPlaceholders.Length];

        if (_props == null)
            _props = new Prop[Level.PropPlaceholders.Length];

        // Rebuilds each prop chosen before a reload at its placeholder position; empty slots are
        // skipped.
        for (int i = 0; i < _propNames.Length; i++)
        {
            if (string.IsNullOrEmpty(_propNames[i])) continue;

            _props[i] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[i]));
            _props[i].transform.position = Level.PropPlaceholders[i].transform.position;
            _props[i].transform.parent = transform;
            _props[i].name = "prop" + i;
        }

        // When the level has no placeholders, the props button is disabled and pushed 500 units
        // down out of view.
        if (_props.Length == 0)
        {
            _propsButton.interactable = false;
            _propsButton.transform.position += Vector3.down * 500;
        }

        // A null or empty name means no vehicle, which is what choosing None stores.
        if (!string.IsNullOrEmpty(_vehicleName))
        {
            Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
            Vehicle.transform.parent = transform;
        }

        _playButton.Text = Sl.GetValue("START");
        _ejectButton.gameObject.SetActive(false);
        // Three cases: leave props mode; launch the dismount; or, while the doll is simulating,
        // reload the scene as Reset while the static selections persist.
        _playButton.AddOnClickListener(() =>
        {
            if (_propsMode)
            {
                _propsMode = false;
                Level.SetPropPlaceholdersVisibility(false);
                _cameraFollow.IsFollowTarget = true;
                App.TweenFromBottom(_prevButton.transform, false);
                App.TweenFromBottom(_nextButton.transform, false);
                App.TweenFromBottom(_propsButton.transform, false);
                App.TweenFromBottom(_vehicleButton.transform, false);
                App.TweenToBottom(_propsTitle.transform);
                _playButton.Text = Sl.GetValue("START");
            }
            else if (!_doll.IsSimulating)
            {
                // Stops the power-bar swing so the launch uses the value shown when the button is
                // released.
                Go.killAllTweensWithTarget(_powerBar);
                _replayManager.StartRecord(15);

                // With an active vehicle, its AddDollHoldersBreakForce is added to the doll's
                // holder break force before the simulation starts.
                if (!App.IsNullOrDisabled(Vehicle))
                    _doll.HoldersBreakForce += Vehicle.AddDollHoldersBreakForce;
                _doll.StartSimulate(_powerBar.Value);

                // The eject button slides in only when the doll is holding a vehicle.
                if (_doll.IsHoldVehicle)
                    App.TweenFromLeft(_ejectButton.transform, false);

                Level.Spawn();

                // Start of the 30-second limit that Update checks.
                _startTime = Time.time;

                if (!App.IsNullOrDisabled(Vehicle))
                    Vehicle.StartSimulate(_powerBar.Value);

                _playButton.Text = Sl.GetValue("RESET");

                App.TweenToBottom(_prevButton.transform);
                App.TweenToBottom(_nextButton.transform);
                App.TweenToBottom(_propsButton.transform);
                App.TweenToBottom(_vehicleButton.transform);

                if (Analytics.GA != null)
                {
                    Analytics.GA.LogEvent("StartDismount", "Level", App.CurrentLevelName, 0);
                    Analytics.GA.LogEvent("StartDismount", "Vehicle", _vehicleName, 0);
                }

                // Quits the application unless the persistent data path contains all three
                // expected substrings.
                if (!Application.persistentDataPath.Contains("RalsaNor") || !Application.persistentDataPath.Contains("Stickman") || !Application.persistentDataPath.Contains("Dismount"))
                    Application.Quit();
            }
            else
            {
                // Kills the button tweens and resets the time scale before the scene reload.
                Go.killAllTweensWithTarget(_prevButton.transform);
                Go.killAllTweensWithTarget(_nextButton.transform);
                Go.killAllTweensWithTarget(_vehicleButton.transform);
                Go.killAllTweensWithTarget(_propsButton.transform);
                Time.timeScale = 1;
                Loading.Load("Game");
            }
        });
        // Pressing the button swings the power bar toward 1 and back over 0.5-second legs in an
        // endless ping-pong, until release or exit. The tip fades out.
        _playButton.AddOnDownListener(() =>
        {
            if (_propsMode || _doll.IsSimulating) return;
            Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1, false).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
            HideTip();
        });
        // Sliding back onto the button with the mouse held restarts the swing, but only if no
        // power-bar tween is already running, so two loops never stack.
        _playButton.AddOnEnterListener(() =>
        {
            if (_propsMode || !Input.GetMouseButton(0) ||
                _doll.IsSimulating || Go.tweensWithTarget(_powerBar, false).Count != 0) return;
            Go.to(_powerBar, 0.5f, new GoTweenConfig().floatProp("Value", 1, false).setEaseType(GoEaseType.QuadIn).setIterations(-1, GoLoopType.PingPong));
            HideTip();
        });
        // Leaving the button cancels the charge and sets the bar back to 0.
        _playButton.AddOnExitListener(() =>
        {
            if (_propsMode || _doll.IsSimulating) return;
            Go.killAllTweensWithTarget(_powerBar);
            _powerBar.Value = 0;
        });
        _ejectButton.AddOnDownListener(_doll.Eject);
        _prevButton.onClick.AddListener(PrevPose);
        _nextButton.onClick.AddListener(NextPose);
        // Entering props mode stops camera following and moves the camera to the level's props
        // position and ortho size over 0.75 seconds. The play button stays disabled until the
        // position tween completes, and then reads Done.
        _propsButton.onClick.AddListener(() =>
        {
            if (_propsMode) return;
            _propsMode = true;
            _playButton.IsEnabled = false;
            Level.SetPropPlaceholdersVisibility(true);
            _cameraFollow.IsFollowTarget = false;
            var pos = (Vector3)Level.CameraPropsPosition;
            // Keeps the camera's own z so that only x and y move.
            pos.z = _cameraFollow.transform.position.z;
            Go.to(_cameraFollow.transform, 0.75f, new GoTweenConfig().position(pos, false).setEaseType(GoEaseType.ExpoOut).onComplete(tween => { _playButton.IsEnabled = true; }));
            Go.to(_cameraFollow, 0.75f, new GoTweenConfig().floatProp("OrthoSize", Level.CameraPropsOrtho, false).setEaseType(GoEaseType.ExpoOut));
            App.TweenToBottom(_prevButton.transform);
            App.TweenToBottom(_nextButton.transform);
            App.TweenToBottom(_propsButton.transform);
            App.TweenToBottom(_vehicleButton.transform);
            App.TweenFromBottom(_propsTitle.transform, false);
            _playButton.Text = Sl.GetValue("DONE");
            HideTip();
        });
        _vehicleButton.onClick.AddListener(() => _window.Show(WindowType.Vehicles, _vehicleButton.transform.position));
        Level.PropPlaceholderClick += OnPropPlaceholderClick;
        _window.ElementClick += WindowOnElementClick;
        // Pause works only when the doll's time scale is 1 or 0.2. The current value is saved, the
        // doll is frozen at 0, and the value is restored on either choice. ToMenu also clears the
        // static selections before loading the menu.
        _pauseButton.onClick.AddListener(() =>
        {
            if (_doll.TimeScale != 1 && _doll.TimeScale != .2f) return;
            var ts = _doll.TimeScale;
            _doll.TimeScale = 0;
            MessageBox.Show(Sl.GetValue("PauseDialog"), new MessageBoxConfig()
                .SetCancelButton(true)
                .SetCancelButtonText(Sl.GetValue("ToMenu"))
                .SetOkButtonText(Sl.GetValue("Resume"))
                .SetOkAction(s => { _doll.TimeScale = ts; })
                .SetCancelAction(s =>
                {
                    _doll.TimeScale = ts;
                    Clear();
                    Loading.Load("Menu");
                }));
        });
        _replayButton.onClick.AddListener(() => { Loading.Load("Replay"); });

        _doll.MoveStart += DollOnMoveStart;
        _doll.MoveEnd += DollOnMoveEnd;
        _doll.BreakHolders += DollOnBreakHolders;

        // Stepping back one and then calling NextPose reapplies the saved pose: index 2 becomes 1
        // and then 2 again, and a fresh 0 becomes -1 and then 0.
        _poseIndex--;
        NextPose();

        ScorePanel.ClearScore();
        ScorePanel.SetBestScore(App.UserData.GetLevelRecord(Level.Name));

        _window.Init(20);

        App.TweenFromRight(_playButton.transform, true);
        App.TweenFromBottom(_prevButton.transform, true);
        App.TweenFromBottom(_nextButton.transform, true);
        App.TweenFromBottom(_propsButton.transform, true);
        App.TweenFromBottom(_vehicleButton.transform, true);
        App.TweenFromRight(_scorePanel.transform, true);
        App.TweenFromLeft(_coinsText.transform, true);
        App.TweenFromLeft(_pauseButton.transform, true);

        ShowTip();

        _coinsText.Clear(App.UserData.Coins.Value);
        _newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
        _newPropsIndicator.Value = App.GetAvailablePropsCount();

        // The goal panel appears after the load fade and stays for 2 seconds.
        _goalPanel.ShowAndHide(Loading.FadeTime, 2, Goal);
    }

    private void Update()
    {
        // After 30 seconds of simulation the end countdown is forced even if the doll keeps
        // moving; _timeIsOver keeps it from starting twice, and a countdown that move-end started
        // but has not shown yet is stopped first.
        if (!_timeIsOver && _doll.IsSimulating && !_endCountText.gameObject.activeSelf && Time.time - _startTime > 30)
        {
            _timeIsOver = true;
            StopAllCoroutines();
            StartCoroutine(EndCountDown());
        }
    }

    private void OnDestroy()
    {
        // EndCountDown saves GoalValue when a round finishes. This Revert runs on every teardown,
        // including rounds left before that point.
        App.UserData.GoalValue.Revert();

        _playButton.RemoveAllListeners();
        _ejectButton.RemoveAllListeners();
        _prevButton.onClick.RemoveAllListeners();
        _nextButton.onClick.RemoveAllListeners();
        _vehicleButton.onClick.RemoveAllListeners();
        Level.PropPlaceholderClick -= OnPropPlaceholderClick;
        _window.ElementClick -= WindowOnElementClick;
        _pauseButton.onClick.RemoveAllListeners();
        _replayButton.onClick.RemoveAllListeners();

        _doll.MoveStart -= DollOnMoveStart;
        _doll.MoveEnd -= DollOnMoveEnd;
        _doll.BreakHolders -= DollOnBreakHolders;

        // Adds the whole seconds of real time since the previous teardown, truncated, to the saved
        // play time, then moves the mark forward.
        App.UserData.PlayedTime.Add((int)(Time.realtimeSinceStartup - _lastTime));
        App.UserData.PlayedTime.Save();
        _lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Forgets pose, props and vehicle so the next Game load starts from defaults. The pause
    /// dialog's menu choice calls it.
    /// </summary>
    public void Clear()
    {
        _poseIndex = 0;
        _propNames = null;
        _vehicleName = null;
    }

    private void ShowTip()
    {
        // Makes the tip transparent, then fades it back to its original color after the load fade.
        // The fade ignores time scale.
        var baseColor = _tipText.color;
        _tipText.color = new Color(baseColor.r, baseColor.g, baseColor.b, 0);
        Go.to(_tipText, 0.5f,
            new GoTweenConfig().colorProp("color", baseColor).setDelay(Loading.FadeTime).setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    private void HideTip()
    {
        // Kills any fade-in still running, fades the tip to transparent over 0.25 seconds, and
        // deactivates it at the end.
        Go.killAllTweensWithTarget(_tipText);
        var endColor = new Color(_tipText.color.r, _tipText.color.g, _tipText.color.b, 0);
        Go.to(_tipText, 0.25f, new GoTweenConfig().colorProp("color", endColor).
            setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).
            onComplete(tween => _tipText.gameObject.SetActive(false)));
    }

    private void PrevPose()
    {
        if (_doll.IsSimulating) return;
        // The pose list follows the current vehicle. The index wraps, so from 0 it goes to the
        // last pose.
        var p = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;
        _poseIndex--;
        if (_poseIndex < 0)
            _poseIndex = p.Length - 1;
        _doll.SetPose(p[_poseIndex]);
    }

    private void NextPose()
    {
        if (_doll.IsSimulating) return;
        var p = App.IsNullOrDisabled(Vehicle) ? _poses : Vehicle.Poses;
        // Wraps past the end to 0: with 4 poses, index 3 moves to 0.
        _poseIndex++;
        if (_poseIndex > p.Length - 1)
            _poseIndex = 0;
        _doll.SetPose(p[_poseIndex]);
    }

    private void OnPropPlaceholderClick(PropPlaceholder propPlaceholder)
    {
        // Ignored while a window is open, so the remembered placeholder cannot change under an
        // open props list.
        if (_window.IsVisible) return;
        _propPlaceholder = propPlaceholder;
        // Opens the props window at the placeholder's screen position; WindowOnElementClick uses
        // the remembered placeholder.
        _window.Show(WindowType.Props, _cameraFollow.Camera.WorldToScreenPoint(propPlaceholder.transform.position));
    }

    private void WindowOnElementClick(WindowType windowType, ScrollElement scrollElement)
    {
        // A locked item opens a purchase dialog only when the coins cover its price; otherwise
        // nothing happens. In both cases the window stays open, because the method returns before
        // Hide.
        if (scrollElement.IsLocked)
        {
            if (Coins >= scrollElement.Price)
                MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), scrollElement.Text), new MessageBoxConfig()
                    .SetOkAction(s =>
                    {
                        // Deducts and saves the coins, unlocks the element, saves its bought
                        // state, and refreshes both new-item counters.
                        Coins -= scrollElement.Price;
                        scrollElement.IsLocked = false;
                        App.UserData.SetAndSaveItemBuyStatus(scrollElement.Name, true);
                        _newPropsIndicator.Value = App.GetAvailablePropsCount();
                        _newVehiclesIndicator.Value = App.GetAvailableVehiclesCount();
                    })
                    .SetCancelButton(true));
            return;
        }

        switch (windowType)
        {
            case WindowType.Props:

                // Choosing the prop already in this slot changes nothing, but the window still
                // closes.
                if (_propNames[_propPlaceholder.Index] == scrollElement.Name) break;

                // Destroys any prop already in the slot, then spawns the new one at the
                // placeholder, named by its slot index.
                if (_props[_propPlaceholder.Index] != null) Destroy(_props[_propPlaceholder.Index].gameObject);

                _propNames[_propPlaceholder.Index] = scrollElement.Name;
                _props[_propPlaceholder.Index] = Instantiate(Resources.Load<Prop>("Props/" + _propNames[_propPlaceholder.Index]));
                _props[_propPlaceholder.Index].transform.position = Level.PropPlaceholders[_propPlaceholder.Index].transform.position;
                _props[_propPlaceholder.Index].transform.parent = transform;
                _props[_propPlaceholder.Index].name = "prop" + _propPlaceholder.Index;

                break;

            case WindowType.Vehicles:

                if (_vehicleName == scrollElement.Name) break;

                if (Vehicle != null)
                    Destroy(Vehicle.gameObject);

                _vehicleName = scrollElement.Name;

                // The None entry is stored as an empty string, which Start treats as no vehicle on
                // later loads.
                if (_vehicleName == "None")
                {
                    _vehicleName = string.Empty;
                    Vehicle = null;
                }
                else
                {
                    Vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + _vehicleName));
                    Vehicle.transform.parent = transform;
                }

                // Resets to the first pose of the new pose list: -1 advanced by NextPose gives 0.
                _poseIndex = -1;
                NextPose();

                break;
        }
        _window.Hide();
    }

    private void DollOnMoveStart()
    {
        // A new movement cancels a pending countdown and hides any number shown, unless the round
        // has finished or the time limit has forced the countdown.
        if (_completed || _timeIsOver) return;
        StopAllCoroutines();
        if (_endCountText.gameObject.activeSelf)
            _endCountText.gameObject.SetActive(false);
    }

    private void DollOnMoveEnd()
    {
        // Each stop of the doll starts a fresh countdown, which a later MoveStart cancels.
        if (_completed || _timeIsOver) return;
        StartCoroutine(EndCountDown());
    }

    private void DollOnBreakHolders()
    {
        // The eject button slides out once the holders break.
        App.TweenToLeft(_ejectButton.transform);
    }

    /// <summary>
    /// With amount 3, it shows 3, 2 and 1 at 0.75-second steps, each number scaling in. It then
    /// marks the round complete, freezes the score panel and turns off slow motion. After another
    /// 0.75 seconds it shows the result and updates the record, goal and replay data.
    /// </summary>
    private IEnumerator EndCountDown(int amount = 3)
    {
        for (int i = 0; i < amount; i++)
        {
            yield return new WaitForSeconds(.75f);
            _endCountText.text = (amount - i).ToString();
            Go.from(_endCountText.transform, 0.35f, new GoTweenConfig().scale(0, false).setEaseType(GoEaseType.BackOut));
            if (!_endCountText.gameObject.activeSelf)
                _endCountText.gameObject.SetActive(true);
        }
        _completed = true;
        _scorePanel.IsDisabled = true;
        _doll.IsUseSlowMo = false;

        yield return new WaitForSeconds(.75f);

        // The result text uses 45% of the countdown font size, so 120 becomes 54, and it grows
        // from zero scale while rising 150 units.
        _endCountText.fontSize = Mathf.RoundToInt(_endCountText.fontSize * .45f);
        _endCountText.transform.localScale = Vector3.zero;
        var oldRecord = App.UserData.GetLevelRecord(Level.Name);
        // A best score above the stored record saves the new record and starts the endless
        // fireworks.
        if (ScorePanel.BestScore > oldRecord)
        {
            _endCountText.text = Sl.GetValue("LEVEL RECORD");
            App.UserData.SetAndSaveLevelRecord(Level.Name, ScorePanel.BestScore);
            StartCoroutine(FireWorks());
        }
        else
            _endCountText.text = Sl.GetValue("DISMOUNT COMPLETED");
        Go.to(_endCountText.transform, 0.5f, new GoTweenConfig()
            .localPosition(_endCountText.transform.localPosition + new Vector3(0, 150, 0), false)
            .scale(1, false).setEaseType(GoEaseType.BackOut));

        _white.gameObject.SetActive(true);
        Go.from(_white, 0.5f, new GoTweenConfig().colorProp("color", new Color(_white.color.r, _white.color.g, _white.color.b, 0), false).setEaseType(GoEaseType.Linear));

        // The play button and power bar slide 500 units right and are deactivated when the tween
        // completes.
        Go.to(_playButton.transform, 0.5f, new GoTweenConfig().position(_playButton.transform.position + new Vector3(500, 0, 0), false).setEaseType(GoEaseType.BackOut)
            .onComplete(tween => _playButton.gameObject.SetActive(false)));
        Go.to(_powerBar.transform, 0.5f, new GoTweenConfig().position(_powerBar.transform.position + new Vector3(500, 0, 0), false).setEaseType(GoEaseType.BackOut)
            .onComplete(tween => _powerBar.gameObject.SetActive(false)));

        // Completing a goal advances and saves the goal index; newGoal is then the next goal, or
        // null when none remain.
        bool goalCompleted = Goal != null && Goal.CheckForComplete();
        Goal newGoal = null;
        if (goalCompleted)
        {
            App.UserData.GoalIndex.SetAndSave(App.UserData.GoalIndex.Value + 1);
            newGoal = App.UserData.GoalIndex.Value < App.Goals.Count ? App.Goals[App.UserData.GoalIndex.Value] : null;
            if (Analytics.GA != null)
                Analytics.GA.LogEvent("Other", "GoalCompleted", App.UserData.GoalIndex.Value.ToString(), 0);
        }

        _endScreen.Show(_doll, Vehicle, _scorePanel.Scores, Goal, goalCompleted, newGoal);
        App.TweenToLeft(_pauseButton.transform);
        if (_ejectButton.gameObject.activeSelf)
            App.TweenToLeft(_ejectButton.transform);

        // Goal progress resets to 0 when the goal was just met, when there is no goal, or when the
        // goal must be met in one dismount. Otherwise it keeps accumulating across dismounts. It
        // is saved in every case.
        if (goalCompleted || Goal == null || Goal.InOneDismount)
            App.UserData.GoalValue.Set(0);
        App.UserData.GoalValue.Save();

        // Stores the recording and the round's setup on App for the Replay scene. Spawned ids are
        // added only when the level has spawners.
        App.Replay = _replayManager.StopRecord();
        var dismountData = new DismountData(Level.Name, _poseIndex, _vehicleName, _propNames, _scorePanel.Score);
        if (Level.Spawners.Length > 0)
            dismountData.SpawnedIds = Level.SpawnIds;
        App.ReplayData = dismountData;

        // The replay button appears after a random delay of 0.5 to 1 second.
        yield return new WaitForSeconds(Random.Range(.5f, 1));
        App.TweenFromRight(_replayButton.transform, false);
    }

    /// <summary>
    /// Fires a burst every 0.5 to 1.5 seconds until coroutines stop or the object is destroyed. It
    /// does nothing if the FireWorks particles are missing.
    /// </summary>
    private IEnumerator FireWorks()
    {
        var particles = ParticlesManager.Get("FireWorks");
        if (particles == null) yield break;
        while (true)
        {
            var x = Random.Range(-1f, 1f);
            // x, in -1 to 1, sets both the horizontal offset (up to 10 units either side of the
            // camera) and the audio pan, so the sound follows the burst. A z of 20 places it ahead
            // of the camera.
            var pos = _cameraFollow.transform.position + new Vector3(x * 10, Random.Range(-7f, 7f), 20);
            var strength = Random.Range(.5f, 1f);
            // The integer Range excludes its maximum, so each burst emits 1 to 3 times, each with
            // its strength varied by up to 0.25.
            var count = Random.Range(1, 4);
            _audio.pan = x;
            // Stronger bursts play louder and lower: strength 0.5 gives pitch 1, and strength 1
            // gives 0.625.
            _audio.pitch = 1 - (strength - .5f) * .75f;
            _audio.PlayOneShot(_fireworksSound, strength);
            for (int i = 0; i < count; i++)
                particles.Emit(pos, 0, strength + Random.Range(-.25f, .25f));
            yield return new WaitForSeconds(Random.Range(.5f, 1.5f));
        }
    }
}
