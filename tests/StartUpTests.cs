/*
 * Checks what App and UserData hold after start-up: the priced catalogue, the generated goals and
 * their texts, progress read back through PlayerPrefs, goal progress from scoring and broken
 * bones, and replay files read by the First scene. The constructor loads Menu before each test,
 * and PlayGoal switches to the Game scene on a chosen goal.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using SimpleLocalization.Models;
using UnityEngine;
using Xunit;

public class StartUpTests
{
    public StartUpTests()
    {
        World.Load("Menu");
    }

    // Loads the Game on the first goal that matches, with no progress saved.
    private static Goal PlayGoal(Func<Goal, bool> match)
    {
        // FindIndex gives the first match's index, or -1 when no goal matches; GoalValue is zeroed
        // and saved so earlier progress does not carry over.
        App.UserData.GoalIndex.SetAndSave(App.Goals.FindIndex(g => match(g)));
        App.UserData.GoalValue.Set(0);
        App.UserData.GoalValue.Save();
        App.CurrentLevelName = "Park";
        World.Load("Game", 1);
        return Game.Instanse.Goal;
    }

    [Fact]
    public void CatalogueIsSortedByPriceWithFreeItemsBoughtAndAffordableOnesCounted()
    {
        // Each catalogue is ordered by price, cheapest first, and items that cost 0 start out
        // bought.
        Assert.Equal(new[] { "Park", "Canyon" }, App.LevelNames);
        Assert.Equal(new[] { 0, 50 }, App.LevelPrices);
        Assert.Equal(new[] { "Crate", "Boulder" }, App.PropNames);
        Assert.Equal(new[] { 0, 30 }, App.PropPrices);
        Assert.Equal(new[] { "Cart", "Rocket" }, App.VehicleNames);
        Assert.Equal(new[] { 0, 80 }, App.VehiclePrices);
        foreach (var name in new[] { "Park", "Crate", "Cart" })
            Assert.True(App.UserData.GetItemBuyStatus(name));

        foreach (var name in new[] { "Canyon", "Boulder", "Rocket" })
            App.UserData.SetAndSaveItemBuyStatus(name, false);
        App.UserData.Coins.SetAndSave(29);
        // A count covers unbought items priced at most the coins held: 29 affords nothing, as the
        // cheapest is 30; 50 affords Canyon and Boulder but not Rocket at 80; once Boulder is
        // bought, 80 affords Canyon and Rocket.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { App.GetAvailableLevelsCount(), App.GetAvailablePropsCount(), App.GetAvailableVehiclesCount() });
        App.UserData.Coins.SetAndSave(50);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { App.GetAvailableLevelsCount(), App.GetAvailablePropsCount(), App.GetAvailableVehiclesCount() });
        App.UserData.SetAndSaveItemBuyStatus("Boulder", true);
        App.UserData.Coins.SetAndSave(80);
        Assert.Equal(new[] { 1, 0, 1 }, new[] { App.GetAvailableLevelsCount(), App.GetAvailablePropsCount(), App.GetAvailableVehiclesCount() });
    }

    [Fact]
    public void GoalsAreMadeInFullWithGrowingRewardsAndLocalisedTexts()
    {
        Assert.Equal(241, App.Goals.Count);
        for (var i = 0; i < App.Goals.Count; i++)
            Assert.Equal((i + 1) * 10, App.Goals[i].Reward);
        var first = new[] { GoalType.Score, GoalType.Air, GoalType.Flips, GoalType.Velocity };
        Assert.All(App.Goals.Take(7), g => Assert.Contains(g.Type, first));
        Assert.Equal(20, App.Goals.Count(g => g.Type == GoalType.TNT));
        Assert.All(App.Goals, g => Assert.DoesNotContain("Goal", g.Description));

        var bones = App.Goals.Where(g => g.Type == GoalType.Bones && g.InOneDismount && g.Additional == null).ToList();
        Assert.Equal("Break 1 bone in one dismount", bones[0].Description);
        Assert.Equal("Break 5 bones in one dismount", bones[1].Description);
        // Plural forms come from the localisation: 1 gives flip, while 2 and 0 give flips.
        Assert.Equal(new[] { "flip", "flips", "flips" }, new[] { 1, 2, 0 }.Select(n => Sl.GetValue("NFlips", n)));
    }

    [Fact]
    public void UserDataIsReadBackFromThePrefsFileAndGoalValueReverts()
    {
        var data = App.UserData;
        data.Coins.SetAndSave(123);
        data.GoalIndex.SetAndSave(4);
        data.GoalValue.Set(2.5f);
        data.GoalValue.Save();
        data.SetAndSaveLevelRecord("Park", 777);
        data.SetAndSaveItemBuyStatus("Rocket", true);
        // As on a new launch: PlayerPrefs reads its file again.
        typeof(PlayerPrefs).GetField("_values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        // A new UserData reads the reloaded prefs; SlowMo is not set in this test, yet it must
        // read true.
        var read = new UserData();
        Assert.Equal(new[] { 123, 4, 777 }, new[] { read.Coins.Value, read.GoalIndex.Value, read.GetLevelRecord("Park") });
        Assert.True(read.GetItemBuyStatus("Rocket") && read.SlowMo.Value);
        // Add raises 2.5 to 3.5, and Revert undoes it back to 2.5, the value saved above.
        read.GoalValue.Add(1);
        Assert.Equal(3.5f, read.GoalValue.Value);
        read.GoalValue.Revert();
        Assert.Equal(2.5f, read.GoalValue.Value);
    }

    [Fact]
    public void ScoreCountsForAScoreGoalUntilItIsComplete()
    {
        var goal = PlayGoal(g => g.Type == GoalType.Score && g.InOneDismount);
        var panel = Game.Instanse.ScorePanel;
        // The target is 2000: the 500 added with false is left out, so the amount is 1999, and the
        // final 1 with true completes it.
        panel.AddScore(1999, ScoreType.Air, "AIR", true);
        panel.AddScore(500, ScoreType.Regular, null, false);
        Assert.Equal("1999 / 2000", goal.GetAmountDescription());
        Assert.False(goal.CheckForComplete());
        panel.AddScore(1, ScoreType.Regular, null, true);
        Assert.True(goal.CheckForComplete());
    }

    [Fact]
    public void OnlyBrokenBonesOfTheGoalsGroupCount()
    {
        var goal = PlayGoal(g => g.Type == GoalType.Bones && g.Additional == "Leg" && g.InOneDismount);
        Commands.Hold("Start", 0);
        var none = new Vector3[0];
        // The arm's break is outside the Leg group and the two hits on legLU count as one bone,
        // giving 1 of 2; the right foot's break then completes the goal.
        World.Find<DollPart>("armLU").Damage(150, none);
        World.Find<DollPart>("legLU").Damage(100, none);
        World.Find<DollPart>("legLU").Damage(150, none);
        Assert.Equal("1 / 2", goal.GetAmountDescription());
        World.Find<DollPart>("footR").Damage(150, none);
        Assert.True(goal.CheckForComplete());
    }

    [Fact]
    public void FirstSceneReadsSavedReplaysSortedByTime()
    {
        var names = new[] { "StartUpA", "StartUpB", "StartUpC" };
        // Hours 3, 1 and 2 make the expected order B, C, A; each file's other fields carry its
        // index i.
        var hours = new[] { 3, 1, 2 };
        for (var i = 0; i < names.Length; i++)
            using (var file = File.Create(Path.Combine(Application.persistentDataPath, names[i] + ".replay")))
                new XmlSerializer(typeof(DismountData)).Serialize(file, new DismountData("Canyon", i, "Cart", new[] { "Crate" }, i * 100)
                    { Time = new DateTime(2020, 1, 1, hours[i], 0, 0), SpawnedIds = new[] { i } });

        // First gets three seconds to read the files, which are deleted afterwards while their
        // data stays in App.ReplaysData.
        World.Load("First", 3);
        foreach (var name in names)
            File.Delete(Path.Combine(Application.persistentDataPath, name + ".replay"));

        var read = App.ReplaysData.Where(p => p.Key.StartsWith("StartUp")).ToList();
        Assert.Equal(new[] { "StartUpB", "StartUpC", "StartUpA" }, read.Select(p => p.Key));
        var b = read[0].Value;
        // StartUpB was written with i = 1, so pose 1, score 100 and spawned id 1.
        Assert.Equal(new object[] { "Canyon", 1, "Cart", "Crate", 100, 1 }, new object[] { b.LevelName, b.PoseIndex, b.VehicleName, b.PropNames[0], b.Score, b.SpawnedIds[0] });
    }
}
