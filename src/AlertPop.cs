using System;
using System.Collections.Generic;
using Perception;
using UnityEngine;

/// <summary>
/// Queues alerts and shows them one at a time through the AlertWindow on its object. A pressed
/// button tells the alert's onClose which one, and the next alert follows.
/// </summary>
public class AlertPop : MonoBehaviour
{
	private static AlertPop s_instance = null;
	private static List<AlertQueue> s_queue = new List<AlertQueue>();

	private AlertQueue m_current = null;

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// Closes the alert pop and drops the alerts still waiting.
	/// </summary>
	public static void Destroy()
	{
		s_queue.Clear();
		if (s_instance != null)
		{
			Destroy(s_instance.gameObject);
		}
	}

	public static void ShowAlert(string id, string title, string message, Action<string, int> onClose = null)
	{
		s_queue.Add(new AlertQueue(id, Utils.Localize(title), message, new string[] { "Okay" }, 240, new Color[] { Color.green }, onClose));
	}

	private void Update()
	{
		if (m_current != null || s_queue.Count == 0)
		{
			return;
		}
		m_current = s_queue[0];
		s_queue.RemoveAt(0);
		GetComponent<AlertWindow>().Show(m_current.title, m_current.message, new Vector2(m_current.width, 128f), false, m_current.buttons, m_current.buttonsColor, HandleClose);
	}

	private void HandleClose(int button)
	{
		AlertQueue alert = m_current;
		m_current = null;
		if (alert.onClose != null)
		{
			alert.onClose(alert.id, button);
		}
	}
}
