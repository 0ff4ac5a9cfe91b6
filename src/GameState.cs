/// <summary>
/// States tested by GameController.HasGameState, which starts at Normal.
/// </summary>
public enum GameState
{
	Normal
}
