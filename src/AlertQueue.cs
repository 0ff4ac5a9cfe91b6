/*
 * Holds the data for one queued alert: title, message, width, button labels and colors, and a
 * callback for when it closes.
 */
using System;
using UnityEngine;

[Serializable]
public class AlertQueue
{
	public string id;
	public string title;
	public string message;
	public int width;
	public string[] buttons;
	public Color[] buttonsColor;
	public Action<string,int> onClose;
	
	/// <summary>
	/// Width comes after buttons in this parameter list; the arrays are stored by reference, not
	/// copied.
	/// </summary>
	public AlertQueue(string id, string title, string message, string[] buttons, int width, Color[] buttonColors, Action<string,int> onClose)
	{
		this.id = id;
		this.title = title;
		this.message = message;
		this.buttons = buttons;
		this.buttonsColor = buttonColors;
		this.onClose = onClose;
		this.width = width;
	}
}
