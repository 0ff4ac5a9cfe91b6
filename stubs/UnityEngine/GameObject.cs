// Part of the stand-in for the Unity engine: GameObject, the holder of components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_keepOnLoad;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Runtime.s_objects.Add(this);
			Attach(m_transform = new Transform());
			Array.ForEach(components, type => AddComponent(type));
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.m_parent?.gameObject.activeInHierarchy ?? true);
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy)
			{
				Runtime.SetHierarchyActive(this, value);
			}
		}

		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

		public Component GetComponent(Type type) => m_components.Find(type.IsInstanceOfType);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Adds a component (RectTransform replaces the Transform); Awake and OnEnable run at once when active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				return m_transform as RectTransform ?? ReplaceTransform();
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			if (activeInHierarchy)
			{
				Runtime.Activate(component);
			}
			return component;
		}

		private void Attach(Component component)
		{
			component.m_gameObject = this;
			m_components.Add(component);
			Runtime.s_components.Add(component);
		}

		/// <summary>Puts a RectTransform in the Transform's place, keeping parent, children and position.</summary>
		private RectTransform ReplaceTransform()
		{
			Transform old = m_transform;
			var rect = new RectTransform { m_gameObject = this, m_parent = old.m_parent, position = old.position };
			rect.m_children.AddRange(old.m_children);
			rect.m_children.ForEach(child => child.m_parent = rect);
			if (old.m_parent is not null)
			{
				old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rect;
			}
			m_components[m_components.IndexOf(old)] = rect;
			Runtime.s_components[Runtime.s_components.IndexOf(old)] = rect;
			old.m_destroyed = true;
			return (RectTransform)(m_transform = rect);
		}

		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, false, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, true, value, options);

		/// <summary>Calls the named method on every MonoBehaviour here: with a value, one taking it is preferred, else a parameterless one.</summary>
		private void Send(string methodName, bool hasValue, object value, SendMessageOptions options)
		{
			bool received = false;
			bool Takes(Type type) => value is null ? !type.IsValueType || Nullable.GetUnderlyingType(type) is not null : type.IsInstanceOfType(value);
			// Each MonoBehaviour is called even when the GameObject is inactive, because this stub
			// never checks activeInHierarchy; Unity does not send messages to inactive objects.
			foreach (MonoBehaviour mb in m_components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo method = hasValue ? Runtime.FindMethod(mb.GetType(), methodName, p => p.Length == 1 && Takes(p[0].ParameterType)) : null;
				method ??= Runtime.FindMethod(mb.GetType(), methodName, p => p.Length == 0);
				if (method is not null && !mb.m_destroyed)
				{
					received = true;
					method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new[] { value } : null, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
