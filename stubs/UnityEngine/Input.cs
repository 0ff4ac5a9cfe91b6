// Part of the stand-in for the Unity engine: input, time and screen, all fed by the Host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, A, Z, Delete, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
		Plus, KeypadPlus, Equals, Minus, KeypadMinus, Underscore
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<int> s_buttons = new HashSet<int>();
		internal static readonly HashSet<int> s_buttonsDown = new HashSet<int>();
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		internal static Vector3 s_mouse;

		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
		public static bool GetMouseButton(int button) => s_buttons.Contains(button);
		public static bool GetMouseButtonDown(int button) => s_buttonsDown.Contains(button);
		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float value) ? value : 0f;
		public static Vector3 mousePosition => s_mouse;

		/// <summary>Presses or releases; a fresh press is also "down" until the end of the next frame.</summary>
		internal static void Set<T>(HashSet<T> held, HashSet<T> fresh, T what, bool down)
		{
			if (down && held.Add(what))
			{
				fresh.Add(what);
			}
			else if (!down)
			{
				held.Remove(what);
			}
		}

		internal static void EndFrame()
		{
			s_keysDown.Clear();
			s_buttonsDown.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			s_keys.Clear();
			s_buttons.Clear();
			s_axes.Clear();
			s_mouse = Vector3.zero;
		}
	}

	/// <summary>Frame time: fixed steps of deltaTime, advanced only by Host.Frame.</summary>
	public static class Time
	{
		public static float deltaTime => 0.02f;
		public static float time => (float)(Runtime.s_frame * 0.02);
		public static float realtimeSinceStartup => time;
	}

	public static class Screen
	{
		internal static int s_width = 1280;
		internal static int s_height = 720;

		public static int width => s_width;
		public static int height => s_height;
	}
}
