using UnityEngine;

/// <summary>
/// Controller of the Loading scene: starts the login once GlobalCreator has made the services, and
/// reports the game loaded once the user is.
/// </summary>
public class LoadingControl : MonoBehaviour
{
	private void Awake()
	{
		EventManager.Load.GlobalCreatorInitialized += HandleGlobalCreatorInitialized;
		EventManager.Load.UserLoaded += HandleUserLoaded;
	}

	private void OnDestroy()
	{
		EventManager.Load.GlobalCreatorInitialized -= HandleGlobalCreatorInitialized;
		EventManager.Load.UserLoaded -= HandleUserLoaded;
	}

	private void HandleGlobalCreatorInitialized()
	{
		EventManager.Game.OnLoadingControlStarted();
	}

	private void HandleUserLoaded()
	{
		EventManager.Load.OnGameLoaded();
	}
}
