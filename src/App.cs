using System;
using System.Collections.Generic;
using ReplaySystem.Models;
using UnityEngine;
using SimpleLocalization.Models;

/// <summary>
/// Shared game state, filled by the static constructor on first access to any member.
/// </summary>
public static class App
{
	/// <summary>
	///   all user data from playerprefs
	/// </summary>
	public static UserData UserData { get; private set; }

	/// <summary>
	///   all levels names
	/// </summary>
	public static List<string> LevelNames { get; private set; }

	/// <summary>
	///   levels prices
	/// </summary>
	public static List<int> LevelPrices { get; private set; }

	/// <summary>
	///   all props names
	/// </summary>
	public static List<string> PropNames { get; private set; }

	/// <summary>
	///   props prices
	/// </summary>
	public static List<int> PropPrices { get; private set; }

	/// <summary>
	///   all vehicles names
	/// </summary>
	public static List<string> VehicleNames { get; private set; }

	/// <summary>
	///   vehilces prices
	/// </summary>
	public static List<int> VehiclePrices { get; private set; }

	/// <summary>
	///   all goals
	/// </summary>
	public static List<Goal> Goals { get; private set; }

	/// <summary>
	///   selected level name, because when we load level it's null, because we do it async
	/// </summary>
	public static string CurrentLevelName { get; set; }

	/// <summary>
	///   replay data
	/// </summary>
	public static Replay Replay { get; set; }

	/// <summary>
	///   data of last replay
	/// </summary>
	public static DismountData ReplayData { get; set; }

	/// <summary>
	///   we run replay from end screen or from menu
	/// </summary>
	public static bool ReplayFromMenu { get; set; }

	/// <summary>
	///   all replays
	/// </summary>
	public static Dictionary<string, DismountData> ReplaysData { get; private set; }

	/// <summary>
	///   Adds replay data by replay name
	/// </summary>
	/// <param name="name">Replay name.</param>
	/// <param name="data">Replay data.</param>
	public static void AddReplayData(string name, DismountData data, bool withSort = false) {
		// Dictionary.Add throws if the name is already present.
		ReplaysData.Add (name, data);
		if (withSort)
			SortReplaysData();
	}

	/// <summary>
	///   Sorts replays data, because dictionary doesn't stablish sort order
	/// </summary>
	public static void SortReplaysData() {
		// Copied first because the dictionary is cleared and refilled from this list.
		var list = new List<KeyValuePair<string, DismountData>>(ReplaysData);
		list.Sort
		(
			delegate (KeyValuePair<string, DismountData> pair1, KeyValuePair<string, DismountData> pair2)
			{
				// Ascending by Time; List.Sort is not stable, so replays with equal times may
				// swap.
				return pair1.Value.Time.CompareTo(pair2.Value.Time);
			}
		);
		ReplaysData.Clear();

		foreach (var pair in list)
			ReplaysData.Add(pair.Key, pair.Value);
	}

	/// <summary>
	///   gets available levels count
	/// </summary>
	/// <returns>The available levels count.</returns>
	public static int GetAvailableLevelsCount() {
		var count = 0;
		for (var i = 0; i < LevelNames.Count; i++) {
			// Counts items not yet bought that the current coins can pay for; LevelNames and
			// LevelPrices share indexes.
			if (UserData.GetItemBuyStatus(LevelNames[i]) || LevelPrices[i] > UserData.Coins.Value)
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Gets the available vehicles count.
	/// </summary>
	/// <returns>The available vehicles count.</returns>
	public static int GetAvailableVehiclesCount() {
		var count = 0;
		for (var i = 0; i < VehicleNames.Count; i++) {
			if (UserData.GetItemBuyStatus(VehicleNames[i]) || VehiclePrices[i] > UserData.Coins.Value)
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Gets the available props count.
	/// </summary>
	/// <returns>The available props count.</returns>
	public static int GetAvailablePropsCount() {
		var count = 0;
		for (var i = 0; i < PropNames.Count; i++) {
			if (UserData.GetItemBuyStatus(PropNames[i]) || PropPrices[i] > UserData.Coins.Value)
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Determines whether this instance is null or disabled the specified component.
	/// </summary>
	/// <returns><c>true</c> if this instance is null or disabled the specified component; otherwise, <c>false</c>.</returns>
	/// <param name="component">Component.</param>
	public static bool IsNullOrDisabled(Component component) {
		// Checks activeSelf, so a component under an inactive parent still counts as enabled.
		return component == null || !component.gameObject.activeSelf;
	}

	/// <summary>
	/// Tweens the from top.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenFromTop (Transform trnsfrm, bool withDelay = true) {
		// Hidden until the tween starts so it does not sit at its final spot during the delay; it
		// then moves from 300 units above into its current position.
		trnsfrm.gameObject.SetActive (false);
		// A random duration between 0.35 and 0.7 seconds staggers elements tweened together;
		// time-scale independent so it runs while the game is paused.
		Go.from (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (trnsfrm.position + new Vector3(0, 300f, 0))
			.setDelay (withDelay ? Loading.FadeTime : 0f)
			.setEaseType (GoEaseType.BackOut)
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.onIterationStart ((tween) => {
				trnsfrm.gameObject.SetActive (true);
			}));
	}

	/// <summary>
	/// Tweens the to top.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenToTop (Transform trnsfrm) {
		var startPos = trnsfrm.position;
		Go.to (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (startPos + new Vector3(0, 300f, 0))
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.setEaseType (GoEaseType.BackOut)
			.onComplete((tween) => {
				trnsfrm.gameObject.SetActive (false);
				// Restores the position after hiding, so a later tween-in starts from the layout
				// spot.
				trnsfrm.position = startPos;
			}));
	}

	/// <summary>
	/// Tweens the from bottom.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenFromBottom(Transform trnsfrm, bool withDelay = true) {
		trnsfrm.gameObject.SetActive (false);
		Go.from (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (trnsfrm.position + new Vector3(0, -300f, 0))
			.setDelay (withDelay ? Loading.FadeTime : 0f)
			.setEaseType (GoEaseType.BackOut)
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.onIterationStart ((tween) => {
				trnsfrm.gameObject.SetActive (true);
			}));
	}

	/// <summary>
	/// Tweens the to bottom.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenToBottom(Transform trnsfrm) {
		var startPos = trnsfrm.position;
		Go.to (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (startPos + new Vector3(0, -300f, 0))
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.setEaseType (GoEaseType.BackOut)
			.onComplete((tween) => {
				trnsfrm.gameObject.SetActive (false);
				trnsfrm.position = startPos;
			}));
	}

	/// <summary>
	/// Tweens the from right.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenFromRight(Transform trnsfrm, bool withDelay = true) {
		trnsfrm.gameObject.SetActive (false);
		Go.from (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (trnsfrm.position + new Vector3(350f, 0f, 0))
			.setDelay (withDelay ? Loading.FadeTime : 0f)
			.setEaseType (GoEaseType.BackOut)
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.onIterationStart ((tween) => {
				trnsfrm.gameObject.SetActive (true);
			}));
	}

	/// <summary>
	/// Tweens the to right.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenToRight (Transform trnsfrm) {
		var startPos = trnsfrm.position;
		Go.to (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (startPos + new Vector3(350f, 0f, 0))
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.setEaseType (GoEaseType.BackOut)
			.onComplete((tween) => {
				trnsfrm.gameObject.SetActive (false);
				trnsfrm.position = startPos;
			}));
	}							

	/// <summary>
	/// Tweens the from left.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenFromLeft (Transform trnsfrm, bool withDelay = true) {
		trnsfrm.gameObject.SetActive (false);
		Go.from (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (trnsfrm.position + new Vector3(-350f, 0f, 0))
			.setDelay (withDelay ? Loading.FadeTime : 0f)
			.setEaseType (GoEaseType.BackOut)
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.onIterationStart ((tween) => {
				trnsfrm.gameObject.SetActive (true);
			}));
	}

	/// <summary>
	/// Tweens the to left.
	/// </summary>
	/// <param name="trnsfrm">Trnsfrm.</param>
	public static void TweenToLeft (Transform trnsfrm) {
		var startPos = trnsfrm.position;
		Go.to (trnsfrm, UnityEngine.Random.Range (0.35f, 0.7f), new GoTweenConfig ()
			.position (startPos + new Vector3(-350f, 0f, 0))
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate)
			.setEaseType (GoEaseType.BackOut)
			.onComplete((tween) => {
				trnsfrm.gameObject.SetActive (false);
				trnsfrm.position = startPos;
			}));
	}

	/// <summary>
	///   initialize App
	/// </summary>
	static App() {
		
		// INIT ADS MANAGER
		try {
			// Ads and analytics errors are logged and swallowed; an exception escaping a static
			// constructor would leave App unusable for the rest of the run.
			AdManager.Init ("YOUR_ADMOB_AD_UNIT_ID", true, null, 5);
			Analytics.Init();
		}
		catch (Exception ex) {
			Debug.LogException(ex);
		}
		
		// SET LOCALIZATION TO RUSSIAN FOR RUSSIAN, UKRAINIAN OR BELARUSIAN SYSTEM LANGUAGE
		if (Application.systemLanguage == SystemLanguage.Russian 
			|| Application.systemLanguage == SystemLanguage.Ukrainian
			|| Application.systemLanguage == SystemLanguage.Belarusian) {
			// Ukrainian and Belarusian systems also get Russian, but only if a "ru" table exists.
			if (Sl.IsLanguageExist ("ru"))
				Sl.ChangeLanguage ("ru");
		}

		// -----------
		// USER DATA  
		// -----------
		UserData = new UserData ();

		// -----------
		// REPLAYS      
		// -----------
		ReplaysData = new Dictionary<string, DismountData> ();

		// -----------
		// LEVELS      
		// -----------
		LevelNames = new List<string> ();
		LevelPrices = new List<int> ();
		// Sorted by ascending price; names and prices are added in the same order so their indexes
		// match. Equal prices have no fixed order.
		var levels = Resources.LoadAll<Level> ("Levels/");
		Array.Sort (levels, delegate(Level l1, Level l2) {
			return l1.Price.CompareTo (l2.Price);
		});
		foreach (var level in levels) {
			LevelNames.Add (level.name);
			LevelPrices.Add (level.Price);

			// Items priced zero or below count as bought from the start, and this is saved again
			// on every launch.
			if (level.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (level.name, true);
		}

		// -----------
		// PROPS      
		// -----------
		PropNames = new List<string> ();
		PropPrices = new List<int> ();
		var props = Resources.LoadAll<Prop> ("Props/");
		Array.Sort (props, delegate(Prop p1, Prop p2) {
			return p1.Price.CompareTo (p2.Price);
		});
		foreach (var prop in props) {
			PropNames.Add (prop.name);
			PropPrices.Add (prop.Price);

			if (prop.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (prop.name, true);
		}

		// -----------
		// VEHICLES
		// -----------
		VehicleNames = new List<string> ();
		VehiclePrices = new List<int> ();
		var vehicles = Resources.LoadAll<Vehicle> ("Vehicles/");
		Array.Sort (vehicles, delegate(Vehicle v1, Vehicle v2) {
			return v1.Price.CompareTo (v2.Price);
		});
		foreach (var vehicle in vehicles) {
			VehicleNames.Add (vehicle.name);
			VehiclePrices.Add (vehicle.Price);

			if (vehicle.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (vehicle.name, true);
		}
		
		// ----------------
		// SAVE AND CLEANUP       
		// ----------------
		PlayerPrefs.Save();
		// Only names and prices are kept, so the loaded item assets can be released.
		Resources.UnloadUnusedAssets();

		// -----------
		// GOALS     
		// -----------
		Goals = new List<Goal> ();
		var variants = new List<GoalVariant>()
		{
			new GoalVariant(GoalType.Score, true, null, 10, (i) => { return i * 2000; }, 0),
			new GoalVariant(GoalType.Score, false, null, 10, (i) => { return i * 10000; }, 0),
			new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, (i) => { return i * 1500; }, 20),
			new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, (i) => { return i * 10000; }, 20),
			new GoalVariant(GoalType.Air, true, null, 5, (i) => { return 1 + i; }, 0),
			new GoalVariant(GoalType.Air, false, null, 10, (i) => { return i * 5; }, 0),
			new GoalVariant(GoalType.Flips, true, null, 5, (i) => { return i; }, 0),
			new GoalVariant(GoalType.Flips, false, null, 10, (i) => { return i * 3; }, 0),
			new GoalVariant(GoalType.VehicleParts, true, null, 9, (i) => { return i; }, 10),
			new GoalVariant(GoalType.VehicleParts, false, null, 9, (i) => { return i * 10; }, 10),
			new GoalVariant(GoalType.Velocity, true, null, 10, (i) => { return (i + 1) * 10; }, 0),
			new GoalVariant(GoalType.Bones, true, null, 10, (i) => { return 1 + (i - 1) * 4; }, 10),
			new GoalVariant(GoalType.Bones, false, null, 10, (i) => { return i * 20; }, 10),
			new GoalVariant(GoalType.Bones, true, "Leg", 5, (i) => { return i * 2; }, 30),
			new GoalVariant(GoalType.Bones, false, "Leg", 5, (i) => { return i * 20; }, 30),
			new GoalVariant(GoalType.Bones, true, "Arm", 5, (i) => { return i * 2; }, 30),
			new GoalVariant(GoalType.Bones, false, "Arm", 5, (i) => { return i * 20; }, 30),
			new GoalVariant(GoalType.Bones, true, "Spine", 5, (i) => { return i; }, 30),
			new GoalVariant(GoalType.Bones, false, "Spine", 5, (i) => { return i * 20; }, 30),
			new GoalVariant(GoalType.Bones, true, "Head", 5, (i) => { return i; }, 30),
			new GoalVariant(GoalType.Bones, false, "Head", 5, (i) => { return i * 20; }, 30),

			new GoalVariant(GoalType.Score, true, null, 10, (i) => { return 20000 + i * 3000; }, 158),
			new GoalVariant(GoalType.Score, false, null, 10, (i) => { return 100000 + i * 30000; }, 158),
			new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, (i) => { return 15000 + i * 1500; }, 158),
			new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, (i) => { return 100000 + i * 10000; }, 158),
			new GoalVariant(GoalType.Air, true, null, 4, (i) => { return 6 + i; }, 180),
			new GoalVariant(GoalType.Air, false, null, 5, (i) => { return 50 + i * 5; }, 158),
			new GoalVariant(GoalType.VehicleParts, false, null, 3, (i) => { return 90 + i * 10; }, 160),
			new GoalVariant(GoalType.TNT, true, null, 10, (i) => { return i; }, 158),
			new GoalVariant(GoalType.TNT, false, null, 10, (i) => { return i * 5; }, 158),
			new GoalVariant(GoalType.Bones, true, null, 6, (i) => { return 38 + i * 2; }, 180),
			new GoalVariant(GoalType.Bones, false, null, 5, (i) => { return 200 + i * 20; }, 160),
		};

		// A fixed seed gives the same goal list on every launch. It also resets the global Random
		// state that later calls, such as tween durations, continue from.
		UnityEngine.Random.seed = 24;
		var leftToGen = 100;
		var played = 0;
		var available = new List<GoalVariant>();
		while (leftToGen > 0) {
			available.Clear();
			foreach (var variant in variants)
				if (variant.ApearAfter <= played)
					available.Add(variant);
			// Fallback for rounds where every remaining variant unlocks later than the goals
			// generated so far, e.g. only 158-and-up variants left while played is 120; without it
			// the loop would spin without adding goals.
			if (available.Count == 0)
				available.AddRange(variants);
			// Sorting by a random key per variant shuffles the round; the order repeats between
			// launches only because of the fixed seed.
			var keys = new Dictionary<GoalVariant, float>();
			foreach (var variant in available)
				keys[variant] = UnityEngine.Random.Range(0f, 1f);
			available.Sort((GoalVariant v1, GoalVariant v2) => {
				return keys[v1].CompareTo(keys[v2]);
			});
			foreach (var variant in available) {
				played++;
				// The argument grows by 10 per goal: 10, 20, 30 and so on.
				Goals.Add(variant.GetNextGoal(played * 10));
				// Removing here does not disturb the loop, which walks the separate available
				// list.
				if (variant.Left == 0)
					variants.Remove(variant);
			}
			leftToGen = 0;
			// The loop ends only when every variant's Left reaches zero, so it relies on
			// GetNextGoal lowering Left.
			foreach (var variant in variants)
				leftToGen += variant.Left;
		}

		// ----------------
		// GOKIT INIT      
		// ----------------
		Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
		Go.logLevel = GoLogLevel.Info;
	}

	/// <summary>
	/// Empty on purpose: calling it runs the static constructor at a chosen moment instead of on
	/// first use.
	/// </summary>
	public static void Init() { }

	/// <summary>
	/// Sum of the same 10-step series used when goals are generated: 3 goals give 10 + 20 + 30 =
	/// 60.
	/// </summary>
	static int GetTotalGoalsMoney(int goalsAmount) {
		var result = 0;
		for (int i = 0; i < goalsAmount; i++)  result += 10 * (i + 1);
		return result;
	}
}
