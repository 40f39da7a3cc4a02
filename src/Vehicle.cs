using UnityEngine;

/// <summary>
/// A vehicle prefab: kinematic until the run starts, then its bodies are let go and sent forward.
/// </summary>
public class Vehicle : MonoBehaviour
{
    [SerializeField] private int _price;
    [SerializeField] private DollPose[] _poses = new DollPose[0];
    [SerializeField] private int _addDollHoldersBreakForce;
    [SerializeField] private float _minSpeed = 5f;
    [SerializeField] private float _maxSpeed = 25f;

    public int Price { get { return _price; } }
    public DollPose[] Poses { get { return _poses; } }
    public int AddDollHoldersBreakForce { get { return _addDollHoldersBreakForce; } }

    /// <summary>
    /// Power 0..1 sets the start speed along +x between the min and max speed.
    /// </summary>
    public void StartSimulate(float power)
    {
        var velocity = Vector3.right * Mathf.Lerp(_minSpeed, _maxSpeed, power);
        foreach (var body in GetComponentsInChildren<Rigidbody>())
        {
            body.isKinematic = false;
            body.velocity = velocity;
        }
        foreach (var part in GetComponentsInChildren<VehiclePart>())
            part.IsSimulating = true;
    }

    public int GetBrokenPartsCount()
    {
        var count = 0;
        foreach (var part in GetComponentsInChildren<VehiclePart>(true))
            if (part.IsBroken) count++;
        return count;
    }
}
