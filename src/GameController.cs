using System.Collections.Generic;

/// <summary>
/// The simulation's running figures and the state of the game.
/// </summary>
public static class GameController
{
	private static Dictionary<string, float> s_simStats = new Dictionary<string, float>();
	private static GameState s_state = GameState.Normal;

	public static float GetSimStatValue(string stat)
	{
		float value;
		s_simStats.TryGetValue(stat, out value);
		return value;
	}

	public static void SetSimStat(string stat, float value)
	{
		s_simStats[stat] = value;
	}

	public static bool HasGameState(GameState state)
	{
		return s_state == state;
	}
}
