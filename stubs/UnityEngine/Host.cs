// Part of the stand-in for the Unity engine. NOT part of Unity's API: the host that drives frames, and the runtime behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Stand-in only, not part of Unity: lets a program or a test drive the engine
	/// (frames, pause/quit, input, screen, data path and scene builders).
	/// </summary>
	public static class Host
	{
		/// <summary>Runs frames: Start, Update, coroutines, then end of frame (end-of-frame coroutines, destroys, scene load).</summary>
		public static void Frame(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Runtime.RunFrame();
			}
		}

		public static void Pause(bool paused) => Runtime.Broadcast("OnApplicationPause", true, paused);

		public static void Quit()
		{
			Runtime.Broadcast("OnApplicationQuit", false);
			PlayerPrefs.Save();
			Runtime.DestroyAll(false);
		}

		/// <summary>For tests: destroys everything at once and drops pending work; keeps scenes and Time.</summary>
		public static void Reset()
		{
			Runtime.DestroyAll(false);
			Runtime.s_pendingDestroy.Clear();
			SceneManager.s_pending = null;
			Runtime.s_coroutines.ForEach(co => co.m_done = true);
			Runtime.s_coroutines.Clear();
			Input.Clear();
			SetScreen(1280, 720);
		}

		public static void SetDataPath(string path)
		{
			Application.s_dataPath = path;
			PlayerPrefs.s_prefs = null;
		}

		public static void SetKey(KeyCode key, bool down) => Input.Set(Input.s_keys, Input.s_keysDown, key, down);
		public static void SetMouse(Vector3 position) => Input.s_mouse = position;
		public static void SetMouseButton(int button, bool down) => Input.Set(Input.s_buttons, Input.s_buttonsDown, button, down);
		public static void SetAxis(string name, float value) => Input.s_axes[name] = value;
		public static void SetScreen(int width, int height) => (Screen.s_width, Screen.s_height) = (width, height);
		public static void RegisterScene(string name, Action build) => SceneManager.s_scenes[name] = build;
	}

	/// <summary>Stand-in internals: object registry, lifecycle messages, coroutines and destruction.</summary>
	internal static class Runtime
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_pendingDestroy = new List<Object>();
		internal static int s_frame;
		private static bool s_inFrame;
		private static bool s_endOfFrame;
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The most derived method of that name (private ones of base classes count) whose parameters fit.</summary>
		internal static MethodInfo FindMethod(Type type, string name, Func<ParameterInfo[], bool> fits)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			MethodInfo found = null;
			for (; type is not null && found is null; type = type.BaseType)
			{
				found = Array.Find(type.GetMethods(flags), m => m.Name == name && fits(m.GetParameters()));
			}
			return found;
		}

		/// <summary>Sends a lifecycle message (no argument, or one bool) if the component has it.</summary>
		internal static object Call(Component c, string name, params object[] args)
		{
			(Type, string, int) key = (c.GetType(), name, args.Length);
			if (!s_messages.TryGetValue(key, out MethodInfo method))
			{
				method = s_messages[key] = FindMethod(c.GetType(), name, p => p.Length == args.Length && (p.Length == 0 || p[0].ParameterType == typeof(bool)));
			}
			return method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static void Broadcast(string name, bool activeOnly, params object[] args)
		{
			foreach (Component c in s_components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_destroyed && (!activeOnly || c.gameObject.activeInHierarchy))
				{
					Call(c, name, args);
				}
			}
		}

		/// <summary>Awake once, then OnEnable when enabled on an active object.</summary>
		internal static void Activate(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Call(c, "Awake");
			}
			if (c.IsEnabled && !c.m_live && !c.m_destroyed && c.gameObject.activeInHierarchy)
			{
				c.m_live = true;
				Call(c, "OnEnable");
			}
		}

		internal static void Deactivate(Component c, bool stopCoroutines)
		{
			if (c.m_live)
			{
				c.m_live = false;
				Call(c, "OnDisable");
			}
			if (stopCoroutines)
			{
				StopCoroutines(c);
			}
		}

		/// <summary>Applies a change of activeInHierarchy to an object and the children that follow it.</summary>
		internal static void SetHierarchyActive(GameObject go, bool active)
		{
			Array.ForEach<Component>(go.m_components.ToArray(), active ? Activate : c => Deactivate(c, true));
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf)
				{
					SetHierarchyActive(child.gameObject, active);
				}
			}
		}

		internal static void DestroyObject(GameObject go)
		{
			if (go.m_destroyed)
			{
				return;
			}
			if (go.activeInHierarchy)
			{
				SetHierarchyActive(go, false);
			}
			go.m_destroyed = true;
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DestroyObject(child.gameObject);
			}
			go.transform.m_parent?.m_children.Remove(go.transform);
			foreach (Component c in go.m_components.ToArray())
			{
				DestroyComponent(c);
			}
			s_objects.Remove(go);
		}

		internal static void DestroyComponent(Component c)
		{
			if (!c.m_destroyed)
			{
				Deactivate(c, true);
				if (c.m_awoken)
				{
					Call(c, "OnDestroy");
				}
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				s_components.Remove(c);
			}
		}

		/// <summary>Destroys every root object (and so everything), optionally sparing DontDestroyOnLoad ones.</summary>
		internal static void DestroyAll(bool spareKept)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.m_parent is null && !(spareKept && go.m_keepOnLoad))
				{
					DestroyObject(go);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		internal static void StopCoroutines(Component owner) => s_coroutines.FindAll(co => ReferenceEquals(co.m_owner, owner)).ForEach(StopCoroutine);

		/// <summary>Runs a coroutine up to its next yield; a yielded IEnumerator runs nested inside it.</summary>
		private static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				if (!top.MoveNext())
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						// Finished: whoever yielded this coroutine resumes at once.
						StopCoroutine(co);
						s_coroutines.FindAll(waiter => ReferenceEquals(waiter.m_wait, co)).ForEach(Step);
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.m_stack.Push(nested);
				}
				else if (yielded is not Coroutine { m_done: true })
				{
					co.m_wait = yielded;
					co.m_frame = yielded is WaitForEndOfFrame && (!s_inFrame || s_endOfFrame) ? s_frame + 1 : s_frame;
					co.m_time = yielded is WaitForSeconds wait ? Time.time + wait.m_seconds : 0f;
					return;
				}
			}
		}

		/// <summary>Whether a waiting coroutine resumes now: in the end-of-frame phase or the normal one.</summary>
		private static bool IsDue(Coroutine co, bool endOfFrame) => !co.m_done && (co.m_wait is WaitForEndOfFrame) == endOfFrame && co.m_wait switch
		{
			Coroutine other => other.m_done,
			WaitForSeconds => s_frame > co.m_frame && Time.time >= co.m_time - 1e-4f,
			WaitForEndOfFrame => s_frame >= co.m_frame,
			_ => s_frame > co.m_frame
		};

		internal static void RunFrame()
		{
			s_frame++;
			s_inFrame = true;
			Array.ForEach(s_components.ToArray(), StartComponent);
			foreach (Component c in s_components.ToArray())
			{
				StartComponent(c);
				if (c.m_live)
				{
					Call(c, "Update");
				}
			}
			s_coroutines.FindAll(co => IsDue(co, false)).ForEach(Step);
			s_endOfFrame = true;
			s_coroutines.FindAll(co => IsDue(co, true)).ForEach(Step);
			while (s_pendingDestroy.Count > 0)
			{
				Object[] pending = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				Array.ForEach(pending, DestroyNow);
			}
			SceneManager.LoadPending();
			s_inFrame = s_endOfFrame = false;
			Input.EndFrame();
		}

		/// <summary>Start once, before the first Update; an IEnumerator Start runs as a coroutine.</summary>
		private static void StartComponent(Component c)
		{
			if (c.m_live && !c.m_started)
			{
				c.m_started = true;
				if (Call(c, "Start") is IEnumerator routine)
				{
					StartCoroutine((MonoBehaviour)c, routine);
				}
			}
		}

		private static void DestroyNow(Object o)
		{
			switch (o)
			{
				case GameObject go: DestroyObject(go); break;
				case Component c: DestroyComponent(c); break;
				default: o.m_destroyed = true; break;
			}
		}
	}
}
