/*
 * Runs the end-of-run screen: Show awards coins from the score, fills the stats texts with scores
 * and localized counts, animates the goal panel, stats and buttons into view, and updates the
 * level indicator. When the current goal was completed, Show starts ChangeGoal, which pays the
 * goal reward into the coin total and then swaps in the new goal or collapses the panel. The
 * restart button reloads "Game"; the menu button clears Game first and then loads "Menu".
 */
using System.Collections;
using System.Collections.Generic;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class EndScreen : MonoBehaviour
{
    [SerializeField]
    private Transform _goalPanel;
    [SerializeField]
    private Text _goalText;
    [SerializeField]
    private DynamicText _goalRewardText;

    [SerializeField]
    private CanvasGroup _statsGroup;

    [SerializeField]
    private Button _restartButton;
    [SerializeField]
    private Button _menuButton;

    [SerializeField]
    private StatsTexts _statsTexts;

    [SerializeField]
    private Indicator _levelsIndicator;

    private void Start()
    {
        _restartButton.onClick.AddListener(() => { Loading.Load("Game"); });

        _menuButton.onClick.AddListener(() => 
        {
            Game.Instanse.Clear();

            Loading.Load("Menu");
        });
    }

    /// <summary>
    /// Removes the listeners added in Start.
    /// </summary>
    private void OnDestroy()
    {
        _restartButton.onClick.RemoveAllListeners();
        _menuButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// scores must hold Regular, Air, Flip, BoneBreak and VehicleBreak entries, because each is
    /// read through the indexer.
    /// </summary>
    public void Show(Doll doll, Vehicle vehicle, Dictionary<ScoreType, int> scores, Goal currentGoal, bool currentGoalCompleted, Goal newGoal = null)
    {
        gameObject.SetActive(true);

        // Coins are 2% of the score, rounded, so a score of 1234 gives 24.68 and pays 25 coins.
        var coins = Mathf.RoundToInt(Game.Instanse.ScorePanel.Score * 0.02f);
        Game.Instanse.Coins += coins;

        _statsTexts.Coins.text = coins.ToString();

        _statsTexts.Damage.text = scores[ScoreType.Regular].ToString();
        // Each line shows the score for that category, followed by the raw count and a localized
        // unit chosen for that number.
        _statsTexts.AirTime.text = scores[ScoreType.Air] + " (~ " + Mathf.RoundToInt(doll.TotalAirTime) + " " + Sl.GetValue("NSeconds", Mathf.RoundToInt(doll.TotalAirTime)) + ")";
        _statsTexts.Flips.text = scores[ScoreType.Flip] + " (" + doll.TotalFlipCount + "  " + Sl.GetValue("NFlips", doll.TotalFlipCount) + ")";
        _statsTexts.BoneBreaking.text = scores[ScoreType.BoneBreak] + " (" + doll.TotalBoneBreaksCount + " " + Sl.GetValue("NTimes", doll.TotalBoneBreaksCount) + ")";

        // Without a vehicle the broken-parts count is zero.
        var totalBrokenPartsCount = vehicle != null ? vehicle.GetBrokenPartsCount() : 0;
        _statsTexts.VehicleBreaking.text = scores[ScoreType.VehicleBreak] + " (" + totalBrokenPartsCount + " " + Sl.GetValue("NParts", totalBrokenPartsCount) + ")";

        // Go.from starts the panel 400 units higher and brings it back to its current position.
        Go.from(_goalPanel, 0.5f, new GoTweenConfig()
            .position(_goalPanel.position + new Vector3(0, 400f, 0))
            .setEaseType(GoEaseType.BackOut));

        if (currentGoal != null)
        {
            _goalText.text = currentGoal.Description + "\n" + currentGoal.GetAmountDescription();
            // Clear shows the reward at once; ChangeGoal later reads this value as the coins to
            // pay.
            _goalRewardText.Clear(currentGoal.Reward);
        }
        else
        {
            _goalText.text = Sl.GetValue("GoalsCompleted");
            _goalRewardText.gameObject.SetActive(false);
        }

        // The stats start invisible and fade in after a 0.25 s delay while shrinking from five
        // times their width.
        _statsGroup.alpha = 0;

        Go.to(_statsGroup, 0.5f, new GoTweenConfig()
            .floatProp("alpha", 1f)
            .setDelay(0.25f)
            .setEaseType(GoEaseType.ExpoOut));

        Go.from(_statsGroup.transform, 0.5f, new GoTweenConfig()
            .scale(new Vector3(5f, 1f, 1f))
            .setDelay(0.25f)
            .setEaseType(GoEaseType.BackOut));

        // Each button stays hidden until its slide-up tween starts after 0.65 s, so it cannot be
        // clicked before it appears; the two durations are drawn separately between 0.35 and 0.5
        // s.
        _restartButton.gameObject.SetActive(false);

        Go.from(_restartButton.transform, Random.Range(0.35f, 0.5f), new GoTweenConfig()
            .position(_restartButton.transform.position + new Vector3(0, -200f, 0))
            .setDelay(0.65f)
            .setEaseType(GoEaseType.BackOut)
            .onIterationStart(tween =>
            {
                _restartButton.gameObject.SetActive(true);
            }));

        _menuButton.gameObject.SetActive(false);

        Go.from(_menuButton.transform, Random.Range(0.35f, 0.5f), new GoTweenConfig()
            .position(_menuButton.transform.position + new Vector3(0, -200f, 0))
            .setDelay(0.65f)
            .setEaseType(GoEaseType.BackOut)
            .onIterationStart(tween =>
            {
                _menuButton.gameObject.SetActive(true);
            }));

        // Refreshed again in ChangeGoal, after the reward has been paid.
        _levelsIndicator.Value = App.GetAvailableLevelsCount();

        if (currentGoalCompleted)
        {
            StartCoroutine(ChangeGoal(newGoal));
        }
    }

    /// <summary>
    /// Timeline: after 0.75 s the panel grows and the text turns green, and the reward moves into
    /// Coins while its text counts down to zero; 1.5 s later the panel squashes horizontally, and
    /// with a new goal it expands again 0.35 s after that, showing the new text and reward.
    /// </summary>
    private IEnumerator ChangeGoal(Goal newGoal)
    {
        yield return new WaitForSeconds(0.75f);

        var color = _goalText.color;

        Go.to(_goalPanel.transform, 0.5f, new GoTweenConfig()
            .scale(1.25f)
            .setEaseType(GoEaseType.BackOut));

        Go.to(_goalText, 0.5f, new GoTweenConfig()
            .colorProp("color", new Color(0.5f, 0.8f, 0.5f))
            .setEaseType(GoEaseType.BackOut));

        Game.Instanse.Coins += _goalRewardText.Value;
        _goalRewardText.Value = 0;

        _levelsIndicator.Value = App.GetAvailableLevelsCount();

        yield return new WaitForSeconds(1.5f);

        // With a new goal the width stops just above zero and is then restored; without one it
        // stays at zero, which leaves the panel invisible.
        Go.to(_goalPanel.transform, 0.35f, new GoTweenConfig()
            .scale(new Vector3(newGoal != null ? 0.001f : 0f, 1.25f, 1.25f))
            .setEaseType(GoEaseType.ExpoIn));

        if (newGoal != null)
        {
            yield return new WaitForSeconds(0.35f);

            Go.to(_goalPanel.transform, 0.35f, new GoTweenConfig()
                .scale(1.25f)
                .setEaseType(GoEaseType.ExpoOut));

            // Restores the colour saved before the green tint.
            _goalText.color = color;
            _goalText.text = newGoal.Description;
            _goalRewardText.Clear(newGoal.Reward);
        }
    }

    /// <summary>
    /// Groups the stats Text references so they serialize as one field, and exposes them read-only.
    /// </summary>
    [System.Serializable]
    private class StatsTexts
    {
        [SerializeField]
        private Text _coins;

        [SerializeField]
        private Text _damage;
        [SerializeField]
        private Text _airTime;
        [SerializeField]
        private Text _flips;
        [SerializeField]
        private Text _boneBreaking;
        [SerializeField]
        private Text _vehicleBreaking;

        public Text Coins { get { return _coins; } }

        public Text Damage { get { return _damage; } }
        public Text AirTime { get { return _airTime; } }
        public Text Flips { get { return _flips; } }
        public Text BoneBreaking { get { return _boneBreaking; } }
        public Text VehicleBreaking { get { return _vehicleBreaking; } }
    }
}
