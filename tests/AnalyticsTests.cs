/*
 * Raises game events through EventManager and checks which analytics events, parameters, UserData
 * sends and log lines come out. Seed replaces the save with chosen values. Buy grants items and
 * hands them to the purchase event in one batch. Each test calls StartGame first, so
 * MAINMENU.GAME_READY heads every name list, and UserData sends are counted relative to a count
 * taken after the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Analytics: game events turned into analytics events and user properties.</summary>
public class AnalyticsTests : Harness
{
	private const string Pack = "com.alterel.vvo2.";

	private static void Seed(params string[] pairs)
	{
		var save = new Dictionary<string, SaveValue>();
		var currencies = new Dictionary<string, CurrencyValue>();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			// Two-character keys such as LS, TP and FD are currency balances parsed as ints. Every
			// other key is a save value kept as its string.
			if (pairs[i].Length == 2)
				currencies[pairs[i]] = new CurrencyValue(int.Parse(pairs[i + 1]));
			else
				save[pairs[i]] = new SaveValue(pairs[i + 1]);
		}
		GameSave.LoadSave(save, currencies);
	}

	private static void Buy(params string[] ids)
	{
		var items = new List<ServerInventoryItem>();
		foreach (string id in ids)
			LocalClientPlugin.GrantItem(id, ref items);
		EventManager.Cloud.OnItemsPurchased(items);
	}

	/// <summary>
	/// Counts log lines, so a count taken before an action and compared afterwards gives the sends
	/// that action caused.
	/// </summary>
	private int UserData() => Log.FindAll(l => l.Contains("Sending UserData")).Count;

	private List<string> Names() => Events.ConvertAll(e => e.Key);

	[Fact]
	public void SessionStartReportsThePreviousLaunchCountAndRecordsOnlyTheFirstLaunch()
	{
		StartGame();
		DateTime first = GameSave.LaunchDate;
		// The parameter reports the launches before this one: 0 here and 1 after the restart,
		// while the counters read 1 and then 2.
		Assert.Equal("0", Event("VVO2.MAINMENU.GAME_READY")["sessions"]);
		Assert.True(first > DateTime.UtcNow.AddMinutes(-1));
		Assert.Equal(new[] { 1, 1, 1 }, new[] { GameSave.GameLaunch, GameSave.Sessions, GameSave.SessionsLifetime });
		Host.Quit();
		StartGame();
		Assert.Equal("1", Event("VVO2.MAINMENU.GAME_READY")["sessions"]);
		// The launch date is recorded on the first launch only and kept across the restart.
		Assert.Equal(first, GameSave.LaunchDate);
		Assert.Equal(new[] { 2, 2, 2 }, new[] { GameSave.GameLaunch, GameSave.Sessions, GameSave.SessionsLifetime });
	}

	[Fact]
	public void ItemPurchaseReportsVillagersTpAndFdPacksTotemsAndSquirrelsAndSkipsUnknownIds()
	{
		StartGame();
		// villagersElf1 gives a single BUY_VILLAGERS event. Pack ids give events suffixed with the
		// id minus the prefix. The unknown id nope gives only a log line.
		Buy(Pack + "villagersElf1", Pack + "techpack3", Pack + "foodpack1", "Totem1", "Totem1", Pack + "flyingsquirrel", "nope");
		Assert.Equal(new[] { "VVO2.MAINMENU.GAME_READY", "VVO2.ECONOMY.BUY_VILLAGERS", "VVO2.ECONOMY.BUY_TECHPOINTS_techpack3", "VVO2.ECONOMY.BUY_FOOD_foodpack1", "VVO2.ECONOMY.BUY_TOTEM_Totem1", "VVO2.ECONOMY.BUY_TOTEM_Totem1", "VVO2.ECONOMY.BUY_FLYINGSQUIRREL_flyingsquirrel" }, Names());
		Assert.Equal("ElfSale", Event("VVO2.ECONOMY.BUY_VILLAGERS")["isSale"]);
		Assert.Equal("", Event("VVO2.ECONOMY.BUY_TECHPOINTS_techpack3")["isSale"]);
		// Totem1 appears twice in one batch and yields two events; the one read carries count 2.
		Assert.Equal("2", Event("VVO2.ECONOMY.BUY_TOTEM_Totem1")["count"]);
		Assert.Equal("1", Event("VVO2.ECONOMY.BUY_FLYINGSQUIRREL_flyingsquirrel")["count"]);
		Assert.True(Logged("Bad item id trying to report? nope"));
	}

	[Fact]
	public void AllTotemsPurchasedOnceEveryCapIsReachedWithoutTotem5UnitsAwardedByCollectionsOrDailyRewards()
	{
		StartGame();
		foreach (string once in new[] { "shellCollection", "stoneCollection", "DailyRewardsTotem" })
			GameSave.TriggerOnce(once);
		int[] caps = { GameSettings.totem1Max, GameSettings.totem2Max, GameSettings.totem3Max, GameSettings.totem4Max };
		for (int t = 0; t < 4; t++)
			for (int n = 0; n < caps[t]; n++)
				LocalClientPlugin.GrantItem("Totem" + (t + 1));
		// Four Totem5 purchases are not enough to fill every cap.
		Buy("Totem5", "Totem5", "Totem5", "Totem5");
		Assert.DoesNotContain("VVO2.TOTEMS.ALL_TOTEMS_PURCHASED", Names());
		Buy("Totem5");
		Buy("Totem1");
		// The fifth Totem5 reports the event; the later Totem1 purchase does not report it again.
		Assert.Single(Names(), "VVO2.TOTEMS.ALL_TOTEMS_PURCHASED");
	}

	[Fact]
	public void StorePurchaseIgnoresUnknownIdsSavesTheIapAddsUsdAndReportsTheFirstPurchaseOnce()
	{
		StartGame();
		int sent = UserData();
		EventManager.InAppPurchase.OnPurchaseSuccessful("nope", "", "");
		// An unknown product id records no IAP and adds no USD.
		Assert.Empty(GameSave.IAPs);
		Assert.Equal(0f, GameSave.USDSpent);
		EventManager.InAppPurchase.OnPurchaseSuccessful(Pack + "techpack3", "", "");
		Assert.True(GameSave.HasTriggeredOnce("FirstPurchase"));
		Assert.Equal(new[] { Pack + "techpack3" }, GameSave.IAPs);
		Assert.Equal(new[] { Pack + "techpack3" }, GameSave.IAPsLifetime);
		Assert.Equal(2.99f, GameSave.USDSpent, 4);
		// The unknown id and the first real purchase add three sends between them.
		Assert.Equal(sent + 3, UserData());
		// The seed replaces the state, so the earlier FirstPurchase trigger is gone and the older
		// lifetime IAP keeps this purchase from counting as first.
		Seed("iapsLifetime", "[\"old\"]");
		EventManager.InAppPurchase.OnPurchaseSuccessful(Pack + "foodpack1", "", "");
		Assert.False(GameSave.HasTriggeredOnce("FirstPurchase"));
		Seed("triggers", "[\"FirstPurchase\"]");
		EventManager.InAppPurchase.OnPurchaseSuccessful(Pack + "foodpack1", "", "");
		// The two foodpack1 purchases add four more sends.
		Assert.Equal(sent + 7, UserData());
	}

	[Fact]
	public void CurrencyBalancesAreSentOnlyWhenLsTpOrFdIsAmongThem()
	{
		StartGame();
		int sent = UserData();
		// XP alone sends nothing. Once LS, TP and FD are present, one send carries the three
		// balances as strings.
		EventManager.Cloud.OnCurrenciesResponse(new Dictionary<string, int> { { "XP", 3 } });
		Assert.Equal(sent, UserData());
		EventManager.Cloud.OnCurrenciesResponse(new Dictionary<string, int> { { "LS", 3 }, { "TP", 1 }, { "FD", 2 } });
		Assert.Equal(sent + 1, UserData());
		Assert.True(Logged("{\"lavastoneBalance\":\"3\",\"techPointBalance\":\"1\",\"foodBalance\":\"2\"}"));
	}

	[Fact]
	public void PauseSendsPropertiesAndZeroesSimGainsAndResumeStartsASessionAndCountsANewDayOnce()
	{
		StartGame();
		Seed("tester", "true");
		string[] stats = { "food", "bonusfood", "tech", "bonustech", "atefood" };
		foreach (string stat in stats)
			GameController.SetSimStat(stat, 2.5f);
		int sent = UserData();
		Host.Pause(true);
		Assert.Equal(sent + 1, UserData());
		Assert.True(Logged("ignore VirtualCurrencyPurchase events for testers"));
		Assert.All(stats, stat => Assert.Equal(0f, GameController.GetSimStatValue(stat)));
		Host.Pause(false);
		// The seed replaced the counters StartGame set, so the first resume takes Sessions to 1.
		// The second resume adds a session but no second active day.
		Assert.Equal(new[] { 1, 1 }, new[] { GameSave.Sessions, GameSave.DaysActive });
		Host.Pause(false);
		Assert.Equal(new[] { 2, 1 }, new[] { GameSave.Sessions, GameSave.DaysActive });
	}

	[Fact]
	public void PuzzleStepsReportEventsAndAchievementsAndFinishingRewardsAndCompletesEachFullChapterOnce()
	{
		StartGame();
		Seed("puzzleSteps", "{\"riverGate\":2,\"skyTemple\":2}");
		// riverGate at step 1 sends a step event and an achievement; skyTemple at the same step
		// sends neither.
		EventManager.Game.OnPuzzleUpdated("riverGate", 1);
		EventManager.Game.OnPuzzleUpdated("skyTemple", 1);
		Assert.True(Logged("Achievement triggered: achievement_gate"));
		Assert.False(Logged("achievement_temple"));
		EventManager.Game.OnPuzzleFinished("riverGate");
		Assert.Equal("lavastone20", Event("VVO2.PUZZLE.RIVERGATE_COMPLETE")["reward"]);
		// Once oldWell is in the seed, finishing it twice reports OLDWELL_COMPLETE both times, but
		// chapter 1 completes only after the first finish.
		Seed("puzzleSteps", "{\"riverGate\":2,\"oldWell\":1,\"skyTemple\":2}");
		EventManager.Game.OnPuzzleFinished("oldWell");
		EventManager.Game.OnPuzzleFinished("oldWell");
		Assert.False(Event("VVO2.PUZZLE.OLDWELL_COMPLETE").ContainsKey("reward"));
		Assert.Equal(new[] { "VVO2.MAINMENU.GAME_READY", "VVO2.PUZZLE.RIVERGATE_STEP_GATE_OPENED", "VVO2.PUZZLE.RIVERGATE_COMPLETE", "VVO2.PUZZLE.OLDWELL_COMPLETE", "VVO2.PUZZLE.PUZZLE_CHAPTER_1_COMPLETE", "VVO2.PUZZLE.OLDWELL_COMPLETE" }, Names());
	}

	[Fact]
	public void MaxVillageSizeIsSentAsAUserProperty()
	{
		StartGame();
		Prefab<VillagerManager>("m_maxVillageSize", 40);
		int sent = UserData();
		EventManager.Game.OnVillagersMaxUpdated();
		Assert.Equal(sent + 1, UserData());
	}

	[Fact]
	public void DelayedEventsLeaveOneAFrameInOrderOnlyWhileNoSceneLoads()
	{
		StartGame();
		foreach (string name in new[] { "A", "B", "A" })
			AnalyticSystem.DelayedEvent(name);
		// For the first frame the transition holds the queue, so only GAME_READY is there. The
		// next frame releases one event, and three more frames release the rest in order, with the
		// repeated A kept.
		SceneLoadControl.DoTransition("Loading", () => { }, () => { });
		Host.Frame();
		Assert.Single(Events);
		Host.Frame();
		Assert.Equal(2, Events.Count);
		Host.Frame(3);
		Assert.Equal(new[] { "VVO2.MAINMENU.GAME_READY", "A", "B", "A" }, Names());
	}

	[Fact]
	public void EventsCarryContextParametersChosenByTheirNameAndConversionDataNone()
	{
		StartGame();
		Seed("LS", "12", "TP", "120", "FD", "30", "gameLaunch", "3", "daysActive", "2", "research", "{\"construction\":2,\"farming\":1,\"research\":3}", "inventory", "[{\"ItemId\":\"Totem2\"},{\"ItemId\":\"Totem2\"},{\"ItemId\":\"Totem4\"}]");
		// This is reported before the VillagerManager with 7 villagers is set up, and it carries
		// no populationSize.
		AnalyticSystem.ReportEvent("X.RESEARCH.RESEARCH.FARMING.FARM.ECONOMY.VILLAGE.");
		Prefab<VillagerManager>("m_villagers", 7);
		AnalyticSystem.ReportEvent("Y.VILLAGE.", "n", 5);
		AnalyticSystem.ReportEvent("conversion_data", "k", "v");
		// Every event but conversion_data gets these three: lavastonesBalance from LS 12, sessions
		// from gameLaunch 3 and daysActive from daysActive 2.
		var basic = new Dictionary<string, string> { { "lavastonesBalance", "12" }, { "sessions", "3" }, { "daysActive", "2" } };
		Assert.Equal(new Dictionary<string, string>(basic) { { "techBalanceAndBonusRate", "120B6" }, { "foodBalanceAndBonusRate", "30B3" }, { "techStatus", "B2H0F1R3C0" } }, Event("X.RESEARCH.RESEARCH.FARMING.FARM.ECONOMY.VILLAGE."));
		// The custom value 5 arrives as the string "5".
		Assert.Equal(new Dictionary<string, string>(basic) { { "n", "5" }, { "populationSize", "7" } }, Event("Y.VILLAGE."));
		// conversion_data gets only its own parameter, with no context added.
		Assert.Equal(new Dictionary<string, string> { { "k", "v" } }, Event("conversion_data"));
	}
}
