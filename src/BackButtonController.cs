/*
 * Handlers sit in a list in registration order, and each frame Update calls only the last one on
 * an Escape press. Register and Unregister do nothing before an instance has woken. The object
 * survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The back button (Escape) goes to the handler registered last.
/// </summary>
public class BackButtonController : MonoBehaviour
{
	private static BackButtonController s_instance = null;

	private List<IBackButtonHandler> m_handlers = new List<IBackButtonHandler>();

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void Register(IBackButtonHandler handler)
	{
		if (s_instance == null)
		{
			return;
		}
		// Removing first keeps each handler in the list once, so registering it again moves it
		// back to the top.
		s_instance.m_handlers.Remove(handler);
		s_instance.m_handlers.Add(handler);
	}

	public static void Unregister(IBackButtonHandler handler)
	{
		if (s_instance == null)
		{
			return;
		}
		s_instance.m_handlers.Remove(handler);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_handlers.Count > 0)
		{
			m_handlers[m_handlers.Count - 1].DoBackAction();
		}
	}
}
