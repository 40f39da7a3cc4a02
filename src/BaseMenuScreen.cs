/*
 * Scales a menu screen between 0.8 and full size with Go tweens, activating it before it grows and
 * deactivating it only when the shrink completes.
 */
using UnityEngine;

/// <summary>
/// A menu screen: shown by growing in, hidden by shrinking out. Tweens run on real time.
/// </summary>
public class BaseMenuScreen : MonoBehaviour
{
    private const float SmallScale = 0.8f;

    [SerializeField] private bool _isShowBackground;

    public bool IsShowBackground { get { return _isShowBackground; } }

    public void Show(float time)
    {
        // Kills a pending Hide, whose onComplete would otherwise deactivate the screen just shown.
        Go.killAllTweensWithTarget(transform);
        gameObject.SetActive(true);
        // Starting from 0.8 makes Show always grow in, even if a Hide was midway.
        transform.localScale = Vector3.one * SmallScale;
        Go.to(transform, time, new GoTweenConfig()
            .scale(1f)
            .setEaseType(GoEaseType.BackOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    public void Hide(float time)
    {
        Go.killAllTweensWithTarget(transform);
        Go.to(transform, time, new GoTweenConfig()
            .scale(SmallScale)
            .setEaseType(GoEaseType.CubicOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => gameObject.SetActive(false)));
    }
}
