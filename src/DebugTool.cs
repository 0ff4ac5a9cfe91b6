using UnityEngine;

/// <summary>
/// The game's logging front, handed on to the engine's log.
/// </summary>
public static class DebugTool
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
