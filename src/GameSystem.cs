using System;

/// <summary>
/// The game's clocks, taken from the backend, and the lock that holds input while something is
/// in flight.
/// </summary>
public static class GameSystem
{
	private static int s_inputLocks = 0;

	public static DateTime GetRealServerDateTime()
	{
		return BaseClientPlugin.GetUTCTime();
	}

	public static DateTime GetGameDateTime()
	{
		return BaseClientPlugin.GetUTCTime();
	}

	public static void InputLock()
	{
		++s_inputLocks;
	}

	public static void InputUnlock()
	{
		if (s_inputLocks > 0)
		{
			--s_inputLocks;
		}
	}

	public static bool IsInputLocked()
	{
		return s_inputLocks > 0;
	}
}
