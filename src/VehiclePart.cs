using UnityEngine;

/// <summary>
/// A body of a vehicle. Once the run has started, a hit harder than _breakVelocity breaks it off
/// for good: its joints go and it scores.
/// </summary>
public class VehiclePart : MonoBehaviour
{
    [SerializeField] private float _breakVelocity = 15f;
    [SerializeField] private int _score = 500;

    public bool IsSimulating { get; set; }
    public bool IsBroken { get; private set; }

    private void OnCollisionEnter(Collision collision)
    {
        if (!IsSimulating || IsBroken || collision.relativeVelocity.magnitude < _breakVelocity) return;

        IsBroken = true;
        foreach (var joint in GetComponents<Joint>())
            Destroy(joint);

        if (Game.Instanse == null) return;
        Game.Instanse.ScorePanel.AddScore(_score, ScoreType.VehicleBreak, "break", true);
        if (Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.VehicleParts)
            App.UserData.GoalValue.Add(1);
    }
}
