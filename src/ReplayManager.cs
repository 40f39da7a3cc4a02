using System;
using System.IO;
using System.Xml.Serialization;
using ReplaySystem.Models;
using UnityEngine;

namespace ReplaySystem
{
    /// <summary>
    /// Records the moving bodies of the scene and timed events, and plays such a record back.
    /// Saved replays are "&lt;name&gt;.replay" files in Application.persistentDataPath holding
    /// their additional data as XML.
    /// </summary>
    public class ReplayManager : MonoBehaviour
    {
        private const string Extension = ".replay";

        private Replay _replay;
        private float _interval;
        private float _time;
        private int _frame;
        private int _event;

        public bool IsRecording { get; private set; }
        public bool IsPlaying { get; private set; }

        public event Action PlayEnd;

        /// <summary>
        /// "/"-joined names from the root, as GameObject.Find takes them.
        /// </summary>
        public static string GetGameObjectPath(Transform transform)
        {
            var path = "/" + transform.name;
            for (var t = transform.parent; t != null; t = t.parent)
                path = "/" + t.name + path;
            return path;
        }

        public static string[] LoadReplaysNames()
        {
            if (!Directory.Exists(Application.persistentDataPath)) return new string[0];
            var files = Directory.GetFiles(Application.persistentDataPath, "*" + Extension);
            for (var i = 0; i < files.Length; i++)
                files[i] = Path.GetFileNameWithoutExtension(files[i]);
            return files;
        }

        public static T LoadReplayAdditionalData<T>(string name)
        {
            using (var stream = File.OpenRead(Path.Combine(Application.persistentDataPath, name + Extension)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// Samples every non-kinematic body fps times a second of game time until StopRecord.
        /// </summary>
        public void StartRecord(int fps)
        {
            _replay = new Replay();
            _interval = 1f / fps;
            _time = 0;
            IsPlaying = false;
            IsRecording = true;
            Sample();
        }

        public void AddEvent(string path, string name, object arg = null)
        {
            if (!IsRecording) return;
            _replay.Events.Add(new ReplayEvent { Time = _time, Path = path, Name = name, Arg = arg });
        }

        public Replay StopRecord()
        {
            IsRecording = false;
            return _replay;
        }

        /// <summary>
        /// Puts each recorded object where it was and calls each event as game time passes; PlayEnd
        /// comes after the last of both.
        /// </summary>
        public void Play(Replay replay)
        {
            _replay = replay;
            _time = 0;
            _frame = 0;
            _event = 0;
            IsRecording = false;
            IsPlaying = true;
        }

        private void Update()
        {
            if (!IsRecording && !IsPlaying) return;
            _time += Time.deltaTime;

            if (IsRecording)
            {
                if (_time >= _replay.Frames.Count * _interval) Sample();
                return;
            }

            var frames = _replay.Frames;
            for (; _frame < frames.Count && frames[_frame].Time <= _time; _frame++)
                Apply(frames[_frame]);

            var events = _replay.Events;
            for (; _event < events.Count && events[_event].Time <= _time; _event++)
            {
                var go = GameObject.Find(events[_event].Path);
                if (go != null) go.SendMessage(events[_event].Name, events[_event].Arg);
            }

            if (_frame < frames.Count || _event < events.Count) return;
            IsPlaying = false;
            if (PlayEnd != null) PlayEnd();
        }

        private void Sample()
        {
            var frame = new ReplayFrame { Time = _time };
            foreach (var body in FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic) continue;
                var t = body.transform;
                frame.States.Add(new ReplayState { Path = GetGameObjectPath(t), Position = t.position, Angle = t.eulerAngles.z });
            }
            _replay.Frames.Add(frame);
        }

        private static void Apply(ReplayFrame frame)
        {
            foreach (var state in frame.States)
            {
                var go = GameObject.Find(state.Path);
                if (go == null) continue;
                // Kinematic, so physics does not move it between samples.
                var body = go.GetComponent<Rigidbody>();
                if (body != null) body.isKinematic = true;
                go.transform.position = state.Position;
                go.transform.eulerAngles = new Vector3(0, 0, state.Angle);
            }
        }
    }
}
