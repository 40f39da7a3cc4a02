/*
 * Shows the current goal, or a goals-completed message when there is none, as a banner that slides
 * down after a delay, waits a set time, slides back up and deactivates, all driven by one tween
 * chain.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalPanel : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private Text _rewardText;

    private GoTweenChain _chain;

    private void OnDestroy()
    {
        // _chain is set only in ShowAndHide.
        if (_chain != null)
            _chain.destroy();
        Go.killAllTweensWithTarget(transform);
    }

    /// <summary>
    /// Both tweens are measured from the panel's position at call time, 200 units above it. The
    /// panel stays inactive until the appear tween starts. The amount line is added only for goals
    /// that are not limited to one dismount.
    /// </summary>
    public void ShowAndHide(float delay, float time, Goal goal)
    {
        gameObject.SetActive(false);
        if (goal == null)
        {
            _text.text = SimpleLocalization.Models.Sl.GetValue("GoalsCompleted");
            _rewardText.gameObject.SetActive(false);
        }
        else
        {
            _text.text = goal.Description + (!goal.InOneDismount ? "\n" + goal.GetAmountDescription() : string.Empty);
            _rewardText.text = goal.Reward.ToString();
            _rewardText.gameObject.SetActive(true);
        }
        var appear = new GoTween(transform, .5f, new GoTweenConfig()
            .setIsFrom().position(transform.position + new Vector3(0, 200, 0), false)
            .setEaseType(GoEaseType.BackOut).onIterationStart(tween => gameObject.SetActive(true)));
        var hide = new GoTween(transform, .5f, new GoTweenConfig()
            .position(transform.position + new Vector3(0, 200, 0), false)
            .setEaseType(GoEaseType.BackIn));
        _chain = new GoTweenChain();
        _chain.appendDelay(delay).append(appear).appendDelay(time).append(hide);
        _chain.setOnCompleteHandler(tween => gameObject.SetActive(false));
        _chain.play();
    }
}
