/*
 * Tests screen switching and the game reset by driving prefabs through a harness that steps frames
 * and presses keys. TestScreen counts back presses and records whether the transition screen was
 * up when it was deactivated. Make builds a screen with one view, back-button registration on and
 * a music id, and Back presses Escape for a frame. The first test activates two screens in turn
 * and checks event order, music, views and back routing. The second resets a started game and
 * checks what survives and that each service exists once.
 */
using UnityEngine;
using Xunit;

/// <summary>Screens: switching in the transition, scene events, music, back button, hide/show; resetting the game.</summary>
public class ScreenTests : Harness
{
	public class TestScreen : GameScreen
	{
		public GameScenes Scene;
		public int Backs;
		public bool OffInTransition;
		public override GameScenes GameScene => Scene;
		protected override void OnBackAction() => Backs++;
		/// <summary>
		/// Recorded so the test can prove the old screen is switched off while the transition
		/// screen is showing.
		/// </summary>
		protected override void OnDeactivate() => OffInTransition = TransitionScreen.IsActive();
		private void OnDestroy() => OnDestroyed();
	}

	private static TestScreen Make(GameScenes scene, string music)
	{
		// Private fields are set by name and value pairs: a single fresh GameView, back-button
		// registration on, and the given music id.
		TestScreen screen = Prefab<TestScreen>("m_views", new[] { new GameObject("view", typeof(GameView)).GetComponent<GameView>() }, "m_registerBackButton", true, "m_musicToPlay", music);
		screen.Scene = scene;
		return screen;
	}

	/// <summary>
	/// Make gives each screen exactly one view, so index 0 is that view.
	/// </summary>
	private static bool ViewOn(GameScreen screen) => Get<GameView[]>(screen, "m_views")[0].gameObject.activeSelf;

	private static void Back()
	{
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
	}

	[Fact]
	public void ActivateSwapsScreensInTheTransitionRaisesSceneEventsPlaysMusicAndTakesTheBackButton()
	{
		Prefab<BackButtonController>();
		Prefab<SoundController>();
		string log = "";
		// The expected log shows SceneChanged firing while the transition is showing and
		// SceneFullyChanged after it ends, with -1 as the previous scene when Activate got null.
		EventManager.System.SceneChanged += (now, was) => log += $"changed {now} {was} {TransitionScreen.IsActive()};";
		EventManager.System.SceneFullyChanged += (now, was) => log += $"full {now} {was} {SoundController.GetCurrentMusicID()} {TransitionScreen.IsActive()};";
		TestScreen game = Make(GameScenes.GAME, "m1"), none = Make(GameScenes.NONE, "m2");
		game.Activate(null);
		none.Activate(game);
		Assert.Equal("changed GAME -1 True;full GAME NONE m1 False;changed NONE GAME True;full NONE GAME m2 False;", log);
		Assert.True(none.gameObject.activeSelf && ViewOn(none) && !game.gameObject.activeSelf && !ViewOn(game) && game.OffInTransition);
		Back();
		// Only the most recently activated screen receives the back press.
		Assert.Equal((1, 0), (none.Backs, game.Backs));

		game.gameObject.SetActive(true);
		game.Show();
		Host.Frame();
		none.Hide();
		Assert.False(game.gameObject.activeSelf || ViewOn(game) || ViewOn(none));
		none.Show();
		log = "";
		// Activating a screen with itself as the previous one still raises both events, as NONE
		// NONE, without showing the transition.
		none.Activate(none);
		Assert.Equal("changed NONE NONE False;full NONE NONE m2 False;", log);
		Assert.True(none.Active && ViewOn(none));
		SoundController.PlayMusic("x");
		// A music volume of 0 leaves the explicitly played "x" current, and a volume of 1 brings
		// back the active screen's m2.
		EventManager.Audio.OnMusicToggled(0f);
		Assert.Equal("x", SoundController.GetCurrentMusicID());
		EventManager.Audio.OnMusicToggled(1f);
		Assert.Equal("m2", SoundController.GetCurrentMusicID());
		Back();
		// The Back before this goes to none, and the one after goes to game, giving counts of 1
		// and 2.
		game.Activate(null);
		Back();
		Assert.Equal((1, 2), (game.Backs, none.Backs));
	}

	[Fact]
	public void ResetRemovesRootObjectsButKeptOnesClosesTheAlertAndReloadsLoading()
	{
		StartGame();
		// The camera is kept through DontDestroyOnLoad, junk is expected to be gone, and the
		// ResetGame object itself survives.
		GameObject cam = new GameObject("Main Camera"), junk = new GameObject("junk"), reset = new GameObject("reset", typeof(ResetGame));
		Object.DontDestroyOnLoad(cam);
		new GameObject("alert", typeof(AlertPop));
		AlertPop.ShowAlert("id", "title", "queued");
		Host.Frame();
		Assert.True(cam && reset && !junk && !AlertPop.Exists() && !BaseClientPlugin.LoggedIn);
		// One frame closes the alert and logs out; four more frames reload Loading and log in
		// again.
		Host.Frame(4);
		Assert.True(cam && BaseClientPlugin.LoggedIn);
		foreach (System.Type t in new[] { typeof(ProgressTracking), typeof(BackButtonController), typeof(AnalyticSystem), typeof(DataStorage), typeof(SaveUpgradeController), typeof(SoundController), typeof(SaveController), typeof(GameSave), typeof(LocalNotificationController), typeof(LocalClientPlugin) })
		{
			Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), o => o.GetComponent(t) != null));
		}
	}
}
