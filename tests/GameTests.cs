// The Game scene's jobs, played by clicks on the Park level as the menu opens it.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests share App's saved data and Game's static selections, so each one starts with Load,
/// which rewrites the level, purchases, coins and goal it relies on.
/// </summary>
public class GameTests
{
    // The scenes are set up before App reads its catalogue.
    static GameTests()
    {
        World.Load("First");
    }

    /// <summary>
    /// It is looked up again on every use, so after a reload it gives the doll of the scene loaded
    /// last.
    /// </summary>
    static Doll Doll { get { return World.Find<Doll>("Doll"); } }

    /// <summary>
    /// The name may be a path such as Panel/Text, and the label's current string is returned.
    /// </summary>
    static string Text(string name) { return World.Find<Text>(name).text; }

    // A fresh Game: no selections, Rocket and Boulder not bought, the given coins and goal.
    static void Load(int coins = 0, int goal = 0)
    {
        // Clear resets the static selections, also after the Game scene has gone.
        if ((object)Game.Instanse != null) Game.Instanse.Clear();
        App.CurrentLevelName = "Park";
        App.UserData.SetAndSaveItemBuyStatus("Rocket", false);
        App.UserData.SetAndSaveItemBuyStatus("Boulder", false);
        App.UserData.Coins.SetAndSave(coins);
        App.UserData.GoalIndex.SetAndSave(goal);
        App.UserData.GoalValue.Set(0);
        App.UserData.GoalValue.Save();
        // The scene is loaded last, so the Game scene reads the values written just above.
        World.Load("Game", 1);
    }

    /// <summary>
    /// Clicks a selector button, then one of its elements, as in Vehicle then Cart, or placeholder
    /// 0 then Crate.
    /// </summary>
    static void Choose(string button, string element)
    {
        Commands.Click(button);
        Commands.Click(element);
    }

    [Fact]
    public void PrevAndNextStepThroughThePosesAndWrap()
    {
        Load();
        var doll = Doll.transform;
        Assert.Equal(0, doll.position.x);
        // From the opening pose Prev wraps to the last pose, with armLU at 2.25; Next wraps back
        // to the opening pose at 1.75.
        Commands.Click("Prev");
        Assert.Equal(2.25f, doll.Find("armLU").position.y, 3);
        Commands.Click("Next");
        Assert.Equal(1.75f, doll.Find("armLU").position.y, 3);
        Commands.Click("Next");
        // This pose moves the whole doll to x = -2.
        Assert.Equal(-2, doll.position.x);
        // With the cart only two armLU heights alternate, 1.53 and 2.96, so both Next and Prev
        // wrap between two poses, and the doll sits at x = -0.3.
        Choose("Vehicle", "Cart");
        Assert.Equal(1.53f, doll.Find("armLU").position.y, 3);
        Commands.Click("Next");
        Assert.Equal(2.96f, doll.Find("armLU").position.y, 3);
        Commands.Click("Next");
        Assert.Equal(1.53f, doll.Find("armLU").position.y, 3);
        Commands.Click("Prev");
        Assert.Equal(2.96f, doll.Find("armLU").position.y, 3);
        Assert.Equal(-.3f, doll.position.x);
    }

    [Fact]
    public void PropsArePlacedOnPlaceholdersAndSurviveReset()
    {
        Load();
        var camera = World.Find<CameraFollow>("Camera");
        Commands.Click("Props");
        // After one second the camera has reached the props view at x = 4 with orthographic size
        // 6, checked to two places.
        Host.Run(1);
        Assert.Equal(4, camera.transform.position.x, 2);
        Assert.Equal(6, camera.OrthoSize, 2);
        Assert.Null(GameObject.Find("Prev"));
        Assert.Equal("DONE", World.Find<MyButton>("Start").Text);
        // Crate on placeholder 0 makes prop0 at (3, 0.5); choosing it again keeps that same
        // object.
        Choose("0", "Crate");
        var prop = GameObject.Find("prop0");
        Assert.Equal(new Vector3(3, .5f), prop.transform.position);
        Choose("0", "Crate");
        Assert.Same(prop, GameObject.Find("prop0"));
        // DONE goes back to posing: the camera follows again, placeholder 0 is removed and Prev
        // returns.
        Commands.Click("Start");
        Host.Run(1);
        Assert.True(camera.IsFollowTarget);
        Assert.Null(GameObject.Find("0"));
        Assert.NotNull(GameObject.Find("Prev"));
        // Next picks the x = -2 pose; Start then launches and Start again resets, and both the
        // prop and that pose must come back.
        Commands.Click("Next");
        Commands.Click("Start");
        Commands.Click("Start");
        Host.Run(1);
        Assert.Equal(new Vector3(3, .5f), GameObject.Find("prop0").transform.position);
        Assert.Equal(-2, Doll.transform.position.x);
    }

    [Fact]
    public void ChoosingAVehicleSpawnsItAndRestartsThePoses()
    {
        Load();
        // Next goes first, so the later x check shows that picking a vehicle restarts the poses:
        // the doll goes to the cart's -0.3, not to -2.
        Commands.Click("Next");
        Commands.Click("Vehicle");
        // With nothing bought, None and Cart are open and Rocket is locked; Crate is not among the
        // vehicle elements.
        Assert.False(World.Find<ScrollElement>("None").IsLocked);
        Assert.False(World.Find<ScrollElement>("Cart").IsLocked);
        Assert.True(World.Find<ScrollElement>("Rocket").IsLocked);
        Assert.Null(GameObject.Find("Crate"));
        Commands.Click("Cart");
        Assert.Equal("Cart(Clone)", Game.Instanse.Vehicle.name);
        Assert.Equal(-.3f, Doll.transform.position.x);
        Assert.Null(GameObject.Find("Window"));
        // None removes the spawned cart, leaves Vehicle null and puts the doll back at x = 0.
        Choose("Vehicle", "None");
        Assert.Null(Game.Instanse.Vehicle);
        Assert.Null(GameObject.Find("Cart(Clone)"));
        Assert.Equal(0, Doll.transform.position.x);
    }

    [Fact]
    public void ALockedItemIsBoughtWithEnoughCoins()
    {
        Load(100);
        Assert.Equal("1", Text("NewVehiclesIndicator/Text"));
        // Picking the locked Rocket asks to buy it instead of spawning it.
        Choose("Vehicle", "Rocket");
        Assert.Equal("Buy Rocket?", Text("Panel/Text"));
        Assert.Null(Game.Instanse.Vehicle);
        // OK pays 80 of the 100 coins, leaving 20, and marks Rocket bought; it spawns only on the
        // next click.
        Commands.Click("OK");
        Assert.Equal(20, App.UserData.Coins.Value);
        Assert.True(App.UserData.GetItemBuyStatus("Rocket"));
        Commands.Click("Rocket");
        Assert.Equal("Rocket(Clone)", Game.Instanse.Vehicle.name);
        Assert.Null(GameObject.Find("NewVehiclesIndicator"));
        Assert.Null(GameObject.Find("NewPropsIndicator"));
        Commands.Click("Props");
        // With 20 coins, choosing the locked Boulder opens no Panel, takes no coins and leaves it
        // locked.
        Choose("0", "Boulder");
        Assert.Null(GameObject.Find("Panel"));
        Assert.Equal(20, Game.Instanse.Coins);
        Assert.True(World.Find<ScrollElement>("Boulder").IsLocked);
    }

    [Fact]
    public void HoldingStartChargesAndReleasingLaunches()
    {
        Load();
        var start = World.Find<MyButton>("Start");
        var bar = World.Find<PowerBar>("PowerBar");
        // Up in 0.5 s on a QuadIn curve, then back down.
        start.OnPointerDown(null);
        // After 0.4 s the charge is 0.4 / 0.5 = 0.8 of the way up, and QuadIn gives 0.8² = 0.64.
        Host.Run(.4f);
        Assert.Equal(.64f, bar.Value, 2);
        // At 0.9 s the bar has fallen for 0.4 s, leaving 0.2 of the way, and 0.2² = 0.04.
        Host.Run(.5f);
        Assert.Equal(.04f, bar.Value, 2);
        // Leaving the button drops the charge; 0.2 s later the bar reads 0.
        start.OnPointerExit(null);
        Host.Run(.2f);
        Assert.Equal(0, bar.Value);
        // Holding for 0.4 s and letting go launches: recording starts and spine1 is no longer
        // kinematic.
        Commands.Hold("Start", .4f);
        Host.Run(.05f);
        Assert.True(Game.Instanse.ReplayManager.IsRecording);
        var spine = Doll.transform.Find("spine1").GetComponent<Rigidbody>();
        Assert.False(spine.isKinematic);
        // The arrow (.93, .37) meets spine1 alone (mass 25); the force varies by 10%.
        Assert.InRange(spine.velocity.x / (.93f * Mathf.Lerp(50, 600, bar.Value) / 25), .89f, 1.11f);
        Assert.Equal("RESET", start.Text);
        // One second after launch the Prev, Vehicle and Eject controls are gone and Host.HasQuit
        // is set.
        Host.Run(1);
        Assert.Null(GameObject.Find("Prev"));
        Assert.Null(GameObject.Find("Vehicle"));
        Assert.Null(GameObject.Find("Eject"));
        Assert.True(Host.HasQuit);

        Load();
        // A static collider met first near a holder is passed over for the vehicle's body.
        var post = new GameObject("Post").AddComponent<BoxCollider>();
        Choose("Vehicle", "Cart");
        // The post sits on the left holder while the cart is chosen, and is turned off right after
        // launch.
        post.transform.position = Doll.transform.Find("armLL/HolderL").position;
        Commands.Hold("Start", .4f);
        post.gameObject.SetActive(false);
        var cart = Game.Instanse.Vehicle;
        // The lower left arm is fixed to the cart's Bar with a break force of 200, and the Body
        // leaves at 12 to 15 along x.
        var joint = Doll.transform.Find("armLL").GetComponent<FixedJoint>();
        Assert.Same(cart.transform.Find("Bar").GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Equal(200, joint.breakForce);
        Assert.InRange(cart.transform.Find("Body").GetComponent<Rigidbody>().velocity.x, 12, 15);
        Assert.NotNull(GameObject.Find("Eject"));
        // Eject lets go: within a second the doll no longer holds the vehicle and the button is
        // gone.
        Commands.Click("Eject");
        Host.Run(1);
        Assert.False(Doll.IsHoldVehicle);
        Assert.Null(GameObject.Find("Eject"));
        spine = Doll.transform.Find("spine1").GetComponent<Rigidbody>();
        // spine1 is kept moving up at 2 each frame; the countdown is still absent at frame 1710
        // and reads 3 after 1800 frames.
        for (var i = 0; i < 1800; i++)
        {
            spine.velocity = new Vector3(0, 2);
            if (i == 1710) Assert.Null(GameObject.Find("EndCountText"));
            Host.Frame();
        }
        Assert.Equal("3", Text("EndCountText"));

        // Stopped just before the limit: one countdown, so the font shrinks once.
        Load();
        Commands.Hold("Start", .4f);
        var launched = Time.time;
        spine = Doll.transform.Find("spine1").GetComponent<Rigidbody>();
        // spine1 moves until 29.6 s after launch and then stands still, after which the countdown
        // text has size 6.
        for (var i = 0; i < 2400; i++)
        {
            spine.velocity = new Vector3(0, Time.time - launched < 29.6f ? 2 : 0);
            Host.Frame();
        }
        Assert.Equal(6, World.Find<Text>("EndCountText").fontSize);
    }

    [Fact]
    public void ANewSpringSequenceReplacesTheLastAndAPartMayLackABone()
    {
        Load();
        var arm = Doll.transform.Find("armLU").GetComponent<DollPart>();
        // By 0.4 s the first sequence, with steps of 0.3 s, would be on its second spring, 2; the
        // second holds 3 for 1 s, so 3 shows the first was replaced.
        arm.SetSpring(new[] { new JointSpring { spring = 1 }, new JointSpring { spring = 2 } }, new[] { .3f, .3f });
        arm.SetSpring(new[] { new JointSpring { spring = 3 } }, new[] { 1f });
        Host.Run(.4f);
        Assert.Equal(3, arm.GetComponent<HingeJoint>().spring.spring);
        // A DollPart on a bare object has no bone; the call passes if it does not throw.
        var boneless = new GameObject("Boneless").AddComponent<DollPart>();
        boneless.ClearColorAndBoneVisibility();
    }

    [Fact]
    public void TheRunScoresAndEndsWithRecordCoinsGoalAndReplay()
    {
        // This goal is breaking the head in one dismount, so this run can complete it.
        var goal = App.Goals.FindIndex(g => g.Type == GoalType.Bones && g.Additional == "Head" && g.InOneDismount);
        // A record of 0 lets any positive score count as a new level record.
        App.UserData.SetAndSaveLevelRecord("Park", 0);
        Load(0, goal);
        Commands.Hold("Start", .5f);
        Host.Run(.2f);
        var doll = Doll;
        Assert.Equal(DollBehaviourType.Fly, doll.Behaviour);
        var leg = doll.transform.Find("legLU").GetComponent<HingeJoint>();
        Assert.Equal(30, leg.spring.spring);
        // 150 damage to armLU leaves time at normal speed, while head and spine2 each slow it to
        // 0.2.
        foreach (var part in new[] { "armLU", "head", "spine2" })
        {
            doll.transform.Find(part).GetComponent<DollPart>().Damage(150, new Vector3[0]);
            Assert.Equal(part == "armLU" ? 1 : .2f, Time.timeScale);
            Host.Run(.5f);
        }
        // After the three breaks the doll relaxes and the leg spring is off.
        Assert.Equal(DollBehaviourType.Relax, doll.Behaviour);
        Assert.False(leg.useSpring);
        // Frames run until the countdown appears, at most 1800, then 8 s more let the run end.
        for (var i = 0; i < 1800 && GameObject.Find("EndCountText") == null; i++) Host.Frame();
        Assert.Equal("3", Text("EndCountText"));
        Host.Run(8);
        var panel = Game.Instanse.ScorePanel;
        var scores = panel.Scores;
        // Air and Flip must both score, with at least 450 for regular damage.
        Assert.True(scores[ScoreType.Air] > 0 && scores[ScoreType.Flip] > 0 && scores[ScoreType.Regular] >= 450);
        Assert.Equal("NEW LEVEL RECORD!", Text("EndCountText"));
        Assert.Equal(panel.Score, App.UserData.GetLevelRecord("Park"));
        Assert.True(World.Find<ParticleSystem>("FireWorks").EmittedCount > 0);
        Assert.Equal(scores[ScoreType.Regular].ToString(), Text("Damage"));
        Assert.StartsWith(scores[ScoreType.BoneBreak] + " (3 times)", Text("BoneBreaking"));
        // Coins earned are 2% of the score, rounded half to even: a score of 1225 gives 24.5,
        // rounded to 24.
        var coins = Mathf.RoundToInt(panel.Score * .02f);
        Assert.Equal(coins.ToString(), Text("Coins"));
        // The goal's reward is added to the earned coins; the goal index moves on by one and its
        // value restarts at 0.
        Assert.Equal(coins + App.Goals[goal].Reward, App.UserData.Coins.Value);
        Assert.Equal(goal + 1, App.UserData.GoalIndex.Value);
        Assert.Equal(0, App.UserData.GoalValue.Value);
        Assert.Equal(App.Goals[goal + 1].Description, Text("GoalText"));
        // The run is kept as a replay with the same score, and a Replay button is shown.
        Assert.True(App.Replay.Frames.Count > 0);
        Assert.Equal(panel.Score, App.ReplayData.Score);
        Assert.NotNull(GameObject.Find("Replay"));
    }

    [Fact]
    public void PauseResetRestartAndMenuKeepOrClearTheSelections()
    {
        Load();
        // Pause stops time and OK resumes it.
        Commands.Click("Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Paused", Text("Panel/Text"));
        Commands.Click("OK");
        Assert.Equal(1, Time.timeScale);
        // A crate is placed and the cart picked, then Start launches and Start again resets; both
        // stay and the doll is back to posing.
        Commands.Click("Props");
        Host.Run(1);
        Choose("0", "Crate");
        Commands.Click("Start");
        Host.Run(1);
        Choose("Vehicle", "Cart");
        Commands.Click("Start");
        Commands.Click("Start");
        Host.Run(1);
        Assert.False(Doll.IsSimulating);
        Assert.NotNull(GameObject.Find("prop0"));
        Assert.NotNull(GameObject.Find("Cart(Clone)"));
        // After another launch and 10 s, Restart keeps the prop and the cart too.
        Commands.Click("Start");
        Host.Run(10);
        Commands.Click("Restart");
        Host.Run(1);
        Assert.False(Doll.IsSimulating);
        Assert.NotNull(GameObject.Find("prop0"));
        Assert.NotNull(GameObject.Find("Cart(Clone)"));
        // Leaving by Menu after a run, or by Cancel from the pause panel, reaches MenuScreens and
        // clears both, so a freshly loaded Game has no prop and no vehicle.
        foreach (var leave in new[] { "Menu", "Cancel" })
        {
            Commands.Click("Start");
            if (leave == "Menu") Host.Run(10);
            else Commands.Click("Pause");
            Commands.Click(leave);
            Assert.NotNull(GameObject.Find("MenuScreens"));
            World.Load("Game", 1);
            Assert.Null(GameObject.Find("prop0"));
            Assert.Null(Game.Instanse.Vehicle);
            // The cart is picked again so the next way of leaving also has a vehicle to clear.
            Choose("Vehicle", "Cart");
        }
    }

    [Fact]
    public void TheGoalPanelShowsTheGoalAndTheSavedCoins()
    {
        // With 40 coins the panel shows goal 0 and its reward, CoinsText shows 40, one new prop is
        // flagged and no new vehicle.
        Load(40);
        Assert.StartsWith(App.Goals[0].Description, Text("GoalPanel/Text"));
        Assert.Equal(App.Goals[0].Reward.ToString(), Text("GoalPanel/RewardText"));
        Assert.Equal("40", Text("CoinsText"));
        Assert.Equal("1", Text("NewPropsIndicator/Text"));
        Assert.Null(GameObject.Find("NewVehiclesIndicator"));
        // Within three seconds the panel hides itself.
        Host.Run(3);
        Assert.Null(GameObject.Find("GoalPanel"));
        // A goal index equal to the number of goals means all are done: the message changes and
        // there is no reward text.
        Load(0, App.Goals.Count);
        Assert.Equal("All goals completed!", Text("GoalPanel/Text"));
        Assert.Null(GameObject.Find("GoalPanel/RewardText"));
        // ShowAndHide with goal 0 brings its reward text back within 0.1 s.
        World.Find<GoalPanel>("GoalPanel").ShowAndHide(0, 2, App.Goals[0]);
        Host.Run(.1f);
        Assert.Equal(App.Goals[0].Reward.ToString(), Text("GoalPanel/RewardText"));
    }
}
