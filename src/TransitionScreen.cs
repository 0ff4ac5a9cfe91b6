using System;
using UnityEngine;

/// <summary>
/// Covers the screen while one screen takes over from another.
/// </summary>
public class TransitionScreen : MonoBehaviour
{
	private static bool s_active = false;

	public static bool IsActive()
	{
		return s_active;
	}

	/// <summary>
	/// Runs onCovered while the screen is covered, then onFinished as it uncovers.
	/// </summary>
	public static void DoTransition(Action onCovered, Action onFinished, bool fade)
	{
		s_active = true;
		onCovered();
		s_active = false;
		onFinished();
	}
}
