using SimpleLocalization.Models;
using UnityEngine;

public enum GoalType
{
    Score,
    ScoreWithoutVehicle,
    Air,
    Flips,
    VehicleParts,
    Velocity,
    Bones,
    TNT
}

/// <summary>
/// A task to reach an amount of something; the progress is App.UserData.GoalValue.
/// </summary>
public class Goal
{
    private readonly int _amount;

    public GoalType Type { get; private set; }
    public bool InOneDismount { get; private set; }
    /// <summary>
    /// The bone group a Bones goal counts ("Leg", "Arm", "Spine", "Head"), or null for any.
    /// </summary>
    public string Additional { get; private set; }
    public int Reward { get; private set; }

    /// <summary>
    /// Text of the key such as "GoalBonesLegOne" or "GoalScoreAll", with the amount as {0}.
    /// </summary>
    public string Description
    {
        get
        {
            var key = "Goal" + Type + Additional + (InOneDismount ? "One" : "All");
            return string.Format(Sl.GetValue(key, _amount), _amount);
        }
    }

    public Goal(GoalType type, bool inOneDismount, string additional, int amount, int reward)
    {
        Type = type;
        InOneDismount = inOneDismount;
        Additional = additional;
        _amount = amount;
        Reward = reward;
    }

    /// <summary>
    /// Progress against the amount, e.g. "12 / 40".
    /// </summary>
    public string GetAmountDescription()
    {
        var done = Mathf.Min(Mathf.FloorToInt(App.UserData.GoalValue.Value), _amount);
        return string.Format(Sl.GetValue("GoalProgress"), done, _amount);
    }

    public bool CheckForComplete()
    {
        return App.UserData.GoalValue.Value >= _amount;
    }
}
