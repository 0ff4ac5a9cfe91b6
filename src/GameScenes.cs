/// <summary>
/// Scenes passed to the scene-change events, new scene before old.
/// </summary>
public enum GameScenes
{
	NONE,
	GAME
}
