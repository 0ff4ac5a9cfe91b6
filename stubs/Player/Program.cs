// Stand-in for the Unity player: it builds the Loading scene (GlobalCreator, LoadingControl and
// OfferwallController), runs frames until the game has loaded and a little after, then pauses,
// resumes and quits the application as the player would. Everything the game logs is printed.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
	public static int Main(string[] args)
	{
		Host.RegisterScene("Loading", BuildLoading);
		SceneManager.LoadScene("Loading");
		int frames = 0;
		while (!BaseClientPlugin.LoggedIn && frames < 600)
		{
			Host.Frame();
			++frames;
		}
		Host.Frame(30);
		Console.WriteLine("Player: running " + string.Join(", ", Array.ConvertAll(Object.FindObjectsOfType<GameObject>(), obj => obj.name)));
		Console.WriteLine("Player: signed in as " + BaseClientPlugin.UUID + ", launch " + GameSave.GameLaunch + ", sessions " + GameSave.Sessions + ", days active " + GameSave.DaysActive);
		bool loggedIn = BaseClientPlugin.LoggedIn;
		Host.Pause(true);
		Host.Frame();
		Host.Pause(false);
		Host.Frame();
		Host.Quit();
		Console.WriteLine("Player: quit; the save is in " + Application.persistentDataPath);
		return loggedIn ? 0 : 1;
	}

	/// <summary>The Loading scene: GlobalCreator, LoadingControl and OfferwallController.</summary>
	public static void BuildLoading()
	{
		new GameObject("GlobalCreator", typeof(GlobalCreator));
		new GameObject("LoadingControl", typeof(LoadingControl));
		new GameObject("OfferwallController", typeof(OfferwallController));
	}
}
