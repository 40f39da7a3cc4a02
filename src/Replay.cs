using System.Collections.Generic;
using UnityEngine;

namespace ReplaySystem.Models
{
    /// <summary>
    /// A recorded run: samples of the moving bodies and timed events, in game time from the start.
    /// </summary>
    public class Replay
    {
        public List<ReplayFrame> Frames = new List<ReplayFrame>();
        public List<ReplayEvent> Events = new List<ReplayEvent>();
    }

    public class ReplayFrame
    {
        public float Time;
        public List<ReplayState> States = new List<ReplayState>();
    }

    /// <summary>
    /// Where an object was: its path (ReplayManager.GetGameObjectPath), position and z angle.
    /// </summary>
    public class ReplayState
    {
        public string Path;
        public Vector3 Position;
        public float Angle;
    }

    /// <summary>
    /// A method called by name, with its argument or none, on the object at Path.
    /// </summary>
    public class ReplayEvent
    {
        public float Time;
        public string Path;
        public string Name;
        public object Arg;
    }
}
