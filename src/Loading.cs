using UnityEngine;

/// <summary>
/// Scene changes. FadeTime is how long a freshly loaded scene waits before its elements tween in.
/// </summary>
public static class Loading
{
    public const float FadeTime = 0.5f;

    public static void Load(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
