// Stands in for the ad and analytics services App and Game call. They are not rebuilt: each call
// is only logged, and no ad is ever shown.
using UnityEngine;

public static class AdManager
{
    public static void Init(string adUnitId, bool isTesting, object options, int count)
    {
        Debug.Log(string.Format("AdManager.Init({0}, {1}, {2}, {3}): no ads in this build", adUnitId, isTesting, options, count));
    }
}

public class Analytics
{
    /// <summary>The tracker; null until Init.</summary>
    public static Analytics GA { get; private set; }

    public static void Init()
    {
        if (GA == null)
            GA = new Analytics();
        Debug.Log("Analytics.Init");
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log(string.Format("Analytics event: {0} / {1} / {2} / {3}", category, action, label, value));
    }
}
