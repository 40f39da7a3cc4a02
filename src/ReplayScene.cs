using ReplaySystem;
using UnityEngine;

/// <summary>
/// The Replay scene: rebuilds the run of App.ReplayData under this object and plays App.Replay.
/// The object is named "Game" and the level, props and vehicle are placed and named as Game does,
/// so the recorded paths find their objects.
/// </summary>
[RequireComponent(typeof(ReplayManager))]
public class ReplayScene : MonoBehaviour
{
    [SerializeField] private Doll _doll;

    private void Start()
    {
        var data = App.ReplayData;
        var level = Instantiate(Resources.Load<Level>("Levels/" + data.LevelName));
        level.transform.parent = transform;
        level.SetPropPlaceholdersVisibility(false);
        if (data.SpawnedIds != null)
            level.Spawn(data.SpawnedIds);

        for (var i = 0; data.PropNames != null && i < data.PropNames.Length; i++)
        {
            if (string.IsNullOrEmpty(data.PropNames[i])) continue;
            var prop = Instantiate(Resources.Load<Prop>("Props/" + data.PropNames[i]));
            prop.transform.position = level.PropPlaceholders[i].transform.position;
            prop.transform.parent = transform;
            prop.name = "prop" + i;
        }

        var poses = Resources.LoadAll<DollPose>("Poses/NoVehicle/");
        if (!string.IsNullOrEmpty(data.VehicleName))
        {
            var vehicle = Instantiate(Resources.Load<Vehicle>("Vehicles/" + data.VehicleName));
            vehicle.transform.parent = transform;
            poses = vehicle.Poses;
        }
        _doll.SetPose(poses[data.PoseIndex]);

        var replayManager = GetComponent<ReplayManager>();
        replayManager.PlayEnd += () => Loading.Load(App.ReplayFromMenu ? "Menu" : "Game");
        replayManager.Play(App.Replay);
    }
}
