/*
 * PlayMusic only records the id and logs it. Before an instance has woken it does nothing, and
 * GetCurrentMusicID returns an empty string.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
	private static SoundController s_instance = null;

	private string m_musicID = string.Empty;

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		// The id survives scene loads along with the object.
		DontDestroyOnLoad(gameObject);
	}

	public static void PlayMusic(string id)
	{
		if (s_instance == null)
		{
			return;
		}
		s_instance.m_musicID = id;
		DebugTool.Log("Playing music " + id);
	}

	public static string GetCurrentMusicID()
	{
		return s_instance != null ? s_instance.m_musicID : string.Empty;
	}
}
