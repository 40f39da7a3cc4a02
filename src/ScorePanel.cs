/*
 * Scores arrive through AddScore, which adds them to a running total and to a per-ScoreType
 * dictionary. It also updates the two DynamicText displays, pops up a fading message, and for
 * goal-counting scores adds to App.UserData.GoalValue. ClearScore must run before the first
 * AddScore, which Awake ensures, because the += on _scores needs every key present. SetBestScore
 * stores the saved best, and BestScore reports the higher of that and the current run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum ScoreType
{
    Regular,
    Air,
    Flip,
    BoneBreak,
    VehicleBreak
}

/// <summary>
/// The run's score, by kind too, beside the level's best; a score with a message pops it up for a
/// moment.
/// </summary>
public class ScorePanel : MonoBehaviour
{
    [SerializeField] private DynamicText _scoreText;
    [SerializeField] private DynamicText _bestScoreText;
    [SerializeField] private Text _messageText;
    [SerializeField] private float _messageTime = 1f;

    /// <summary>
    /// ClearScore fills a key for every ScoreType; the indexer += in AddScore would throw
    /// KeyNotFoundException on a missing key.
    /// </summary>
    private readonly Dictionary<ScoreType, int> _scores = new Dictionary<ScoreType, int>();
    private int _bestScore;

    public int Score { get; private set; }
    /// <summary>
    /// For example, a stored best of 800 and a current score of 950 gives 950.
    /// </summary>
    public int BestScore { get { return Mathf.Max(_bestScore, Score); } }
    public Dictionary<ScoreType, int> Scores { get { return _scores; } }
    /// <summary>
    /// While this is true, AddScore drops scores entirely, both totals and goal progress.
    /// </summary>
    public bool IsDisabled { get; set; }

    private void Awake()
    {
        ClearScore();
        _messageText.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // This ends any fade still targeting the text, so the tween stops driving a component of
        // the destroyed object.
        Go.killAllTweensWithTarget(_messageText);
    }

    /// <summary>
    /// With countForGoal the score also counts for a Score goal, and for a ScoreWithoutVehicle goal
    /// while no vehicle is in play.
    /// </summary>
    public void AddScore(int score, ScoreType type, string message, bool countForGoal)
    {
        if (IsDisabled) return;

        Score += score;
        _scores[type] += score;
        _scoreText.Value = Score;
        // This compares with the stored best, not BestScore, so the best display follows the run
        // only after it passes the record; for example, a best of 800 and a score of 850 shows
        // 850.
        if (Score > _bestScore) _bestScoreText.Value = Score;
        // For example, the message "flip" with a score of 300 shows "flip +300".
        if (message != null) ShowMessage(message + " +" + score);

        var game = Game.Instanse;
        if (!countForGoal || game == null || game.Goal == null) return;
        // && binds tighter than ||, so the vehicle check applies only to ScoreWithoutVehicle
        // goals.
        if (game.Goal.Type == GoalType.Score ||
            game.Goal.Type == GoalType.ScoreWithoutVehicle && App.IsNullOrDisabled(game.Vehicle))
            App.UserData.GoalValue.Add(score);
    }

    public void ClearScore()
    {
        Score = 0;
        foreach (ScoreType type in Enum.GetValues(typeof(ScoreType)))
            _scores[type] = 0;
        _scoreText.Clear();
    }

    public void SetBestScore(int value)
    {
        _bestScore = value;
        _bestScoreText.Clear(BestScore);
    }

    private void ShowMessage(string message)
    {
        // This stops a fade left from an earlier message, so that fade's onComplete cannot hide
        // the new text.
        Go.killAllTweensWithTarget(_messageText);
        _messageText.text = message;
        var color = _messageText.color;
        color.a = 1;
        _messageText.color = color;
        // color is now the tween target, the same hue fully transparent, so alpha fades from 1 to
        // 0 over _messageTime.
        color.a = 0;
        _messageText.gameObject.SetActive(true);
        Go.to(_messageText, _messageTime, new GoTweenConfig().colorProp("color", color).setEaseType(GoEaseType.ExpoIn)
            .onComplete(tween => _messageText.gameObject.SetActive(false)));
    }
}
