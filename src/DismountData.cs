using System;

/// <summary>
/// What a run was made of, kept with its replay: level, pose, vehicle, props, spawns and score.
/// </summary>
public class DismountData
{
    public string LevelName;
    public int PoseIndex;
    public string VehicleName;
    public string[] PropNames;
    public int Score;
    public DateTime Time;
    public int[] SpawnedIds;

    /// <summary>
    /// For XmlSerializer, which fills the fields after.
    /// </summary>
    public DismountData()
    {
        Time = DateTime.Now;
    }

    public DismountData(string levelName, int poseIndex, string vehicleName, string[] propNames, int score) : this()
    {
        LevelName = levelName;
        PoseIndex = poseIndex;
        VehicleName = vehicleName;
        // A copy: the game keeps changing its own array.
        PropNames = propNames == null ? null : (string[])propNames.Clone();
        Score = score;
    }
}
