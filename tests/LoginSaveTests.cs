using System;
using UnityEngine;
using Xunit;

/// <summary>Offline login and the save: login once, values kept over pause, quit and restart, currency saves, deleting the save.</summary>
public class LoginSaveTests : Harness
{
	private static void Restart()
	{
		// Host.Reset keeps the stored save, so StartGame loads what was written before.
		Host.Reset();
		StartGame();
	}

	[Fact]
	public void LoginRunsOnceHowEverOftenAskedAndKeepsTheUuidInTheSave()
	{
		int users = 0, games = 0;
		Action user = () => users++, game = () => games++;
		EventManager.Load.UserLoaded += user;
		EventManager.Load.GameLoaded += game;
		StartGame();
		// Further starts of loading or Initialize must not raise UserLoaded or GameLoaded again.
		EventManager.Game.OnLoadingControlStarted();
		BaseClientPlugin.Initialize();
		EventManager.Load.UserLoaded -= user;
		EventManager.Load.GameLoaded -= game;
		string uuid = BaseClientPlugin.UUID;
		DateTime now = BaseClientPlugin.GetUTCTime();
		Assert.Equal((1, 1, true, uuid, DateTimeKind.Utc), (users, games, BaseClientPlugin.LoggedIn, GameSave.UUID, now.Kind));
		Assert.NotEmpty(uuid);
		Assert.InRange((DateTime.UtcNow - now).TotalSeconds, 0, 5);
		Host.Quit();
		Restart();
		Assert.Equal(uuid, BaseClientPlugin.UUID);
	}

	[Fact]
	public void SaveSurvivesPauseOrQuitAndANewStartAndAPauseBeforeLoginSavesNothing()
	{
		StartGame();
		SaveController.UpdateCurrency("gold", 5, false);
		LocalClientPlugin.GrantItem("axe");
		GameSave.SetIAP("pack");
		GameSave.TriggerOnce("intro");
		GameSave.GetResearchState().farming = 2;
		// Pausing after login writes the save that the restart then reads, so GameLaunch reaches
		// 2.
		Host.Pause(true);
		Restart();
		Assert.Equal((5, "axe", "pack", true, 2, 2), (GameSave.GetCurrency("gold"), Assert.Single(GameSave.Inventory).ItemId, Assert.Single(GameSave.IAPs), GameSave.HasTriggeredOnce("intro"), GameSave.GetResearchState().farming, GameSave.GameLaunch));
		GameSave.UseCurrency("gold", 2, "test");
		Host.Quit();
		// These objects start before login, so the pause below saves nothing. The 3 gold come from
		// the save written on quit.
		new GameObject("Early", typeof(LocalClientPlugin), typeof(SaveController));
		Host.Pause(true);
		StartGame();
		Assert.Equal((3, 3), (GameSave.GetCurrency("gold"), GameSave.GameLaunch));
	}

	[Fact]
	public void CurrencySaveRequestPersistsOnlyCurrencies()
	{
		StartGame();
		GameSave.TriggerOnce("intro");
		// Passing true saves the currencies alone, so 7 survives while the later 9 and the trigger
		// are lost.
		SaveController.UpdateCurrency("gold", 7, true);
		SaveController.UpdateCurrency("gold", 9, false);
		Restart();
		Assert.Equal((7, false), (GameSave.GetCurrency("gold"), GameSave.HasTriggeredOnce("intro")));
	}

	[Fact]
	public void DeleteSaveStartsAFreshVillageKeepingLifetimeFiguresAndResetCount()
	{
		StartGame();
		string uuid = GameSave.UUID;
		SaveController.UpdateCurrency("gold", 5, false);
		LocalClientPlugin.GrantItem("axe");
		GameSave.SetIAP("pack");
		LocalClientPlugin.DeleteSave();
		// Lifetime sessions, days and IAPs are kept, and ResetCount becomes 1. The UUID also
		// survives the restart.
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1 }, new[] { GameSave.GetCurrency("gold"), GameSave.Inventory.Count, GameSave.IAPs.Count, GameSave.Sessions, GameSave.DaysActive, GameSave.SessionsLifetime, GameSave.DaysActiveLifetime, GameSave.IAPsLifetime.Count, GameSave.ResetCount });
		Restart();
		Assert.Equal((0, 0, 1, 1, uuid), (GameSave.GetCurrency("gold"), GameSave.Inventory.Count, GameSave.IAPsLifetime.Count, GameSave.ResetCount, GameSave.UUID));
	}
}
