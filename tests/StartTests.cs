/*
 * Tests starting from the Loading scene: the English wording of touch terms, relocalization of a
 * label already on screen, and service creation. English reads a term's English text from the
 * first localization source. AssertEachServiceOnce checks that GlobalCreator is gone and that each
 * listed service sits on exactly one object. The test loads the scene, adds a label, steps frames,
 * checks the wording, then builds Loading again to show no service is duplicated.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starting the game: GlobalCreator rewrites touch wording, relocalizes what is on screen, makes each
/// service once and leaves.
/// </summary>
public class StartTests : Harness
{
	private static string English(string term)
	{
		TermData data = LocalizationManager.Sources[0].GetTermData(term);
		// Languages is indexed through the English language index, not a fixed position.
		return data.Languages[LocalizationManager.Sources[0].GetLanguageIndex("English")];
	}

	private static void AssertEachServiceOnce()
	{
		Assert.Null(Object.FindObjectOfType<GlobalCreator>());
		foreach (System.Type service in new[] { typeof(ProgressTracking), typeof(BackButtonController), typeof(AnalyticSystem), typeof(DataStorage), typeof(SaveUpgradeController), typeof(SoundController), typeof(SaveController), typeof(GameSave), typeof(LocalNotificationController), typeof(LocalClientPlugin) })
		{
			Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), obj => obj.GetComponent(service) != null));
		}
	}

	[Fact]
	public void StartRewritesTouchWordingAtTheEndOfTermsAndCreatesEachServiceOnce()
	{
		SceneManager.LoadScene("Loading");
		Host.Frame();
		// The label is made after the load but before the frames run, so the relocalization has to
		// reach it.
		Localize onScreen = new GameObject("Label", typeof(Text), typeof(Localize)).GetComponent<Localize>();
		onScreen.Term = "Tutorial_Tap";
		Host.Frame(2);

		Assert.Equal("Click", English("Tutorial_Tap"));
		Assert.Equal("Double click", English("Tutorial_DoubleTap"));
		Assert.Equal("Use your mouse and click", English("Tutorial_Finger"));
		Assert.Equal("Keep clicking", English("Tutorial_KeepTapping"));
		Assert.Equal("CLICK TO START", English("Tutorial_TapToStart"));
		Assert.Equal("Click a villager, then drag with one mouse and click.", English("Tutorial_TapVillager"));
		// These cases show that words like taps, fingers and untap are not rewritten.
		Assert.Equal("He taps", English("Tutorial_Taps"));
		Assert.Equal("Pinch with two fingers", English("Tutorial_Fingers"));
		Assert.Equal("Untap the tape", English("Tutorial_Untap"));
		// The entry at language index 1 still reads Tap, so only the English text changes.
		Assert.Equal("Tap", LocalizationManager.Sources[0].GetTermData("Tutorial_Untap").Languages[1]);
		Assert.Equal("Click", onScreen.GetComponent<Text>().text);

		AssertEachServiceOnce();
		Assert.True(OfferwallController.Exists());
		Assert.True(BaseClientPlugin.LoggedIn);

		// A second Loading build must not add a second copy of any service.
		Program.BuildLoading();
		Host.Frame(2);
		AssertEachServiceOnce();
	}
}
