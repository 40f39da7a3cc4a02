/*
 * Records a dismount with the Cart in Park, then presses Replay and checks that playback puts
 * every tracked object at each recorded position and angle within 1e-3, shows the recorded damage
 * tint, and returns to the Game scene.
 */
using System.Collections.Generic;
using System.Linq;
using ReplaySystem.Models;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    [Fact]
    public void ReplayButtonPlaysTheRecordedRunAndReturnsToTheGame()
    {
        World.Load("Menu", 1);
        Commands.Click("Play");
        Host.Run(1);
        Commands.Click("Park");
        Host.Run(1);
        Commands.Click("Vehicle");
        Commands.Click("Cart");
        Commands.Hold("Start", 0.5f);
        Host.Run(0.5f);
        Commands.Click("Eject");
        // Waits up to 2400 frames for the Replay button to appear after the eject.
        for (var i = 0; i < 60 * 40 && GameObject.Find("Replay") == null; i++) Host.Frame();

        // The last sample is put in place on the frame that ends the replay and loads the Game.
        var frames = App.Replay.Frames;
        var recorded = frames.Take(frames.Count - 1).SelectMany(f => f.States).ToList();
        var paths = recorded.Select(s => s.Path).Distinct().ToList();
        Assert.Contains("/Game/Cart(Clone)/Body", paths);
        var hit = App.Replay.Events.First(e => e.Name == "ShowDamage");
        var seen = new List<ReplayState>();
        var red = false;
        Assert.True(Commands.Click("Replay"));
        Host.Frame();
        // Runs while the Game object still carries a ReplayScene, sampling every recorded path
        // each frame.
        for (var i = 0; i < 60 * 40 && World.Find<ReplayScene>("Game") != null; i++, Host.Frame())
        {
            foreach (var path in paths)
            {
                var t = GameObject.Find(path).transform;
                seen.Add(new ReplayState { Path = path, Position = t.position, Angle = t.eulerAngles.z });
            }
            // The |= keeps red true once any frame shows the exact damage colour on the part the
            // event names.
            red |= GameObject.Find(hit.Path).GetComponent<SpriteRenderer>().color.Equals(new Color(.5f, .2f, .2f));
        }
        Assert.All(recorded, r => Assert.Contains(seen, s => s.Path == r.Path &&
            (s.Position - r.Position).magnitude < 1e-3f && Mathf.Abs(s.Angle - r.Angle) < 1e-3f));
        Assert.True(red);
        Assert.NotNull(World.Find<Game>("Game"));
    }
}
