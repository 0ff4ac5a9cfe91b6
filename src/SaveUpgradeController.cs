using UnityEngine;

/// <summary>
/// Brings saves of older versions up to date; this version's save needs no upgrade.
/// </summary>
public class SaveUpgradeController : MonoBehaviour
{
	private static SaveUpgradeController s_instance = null;

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
