// Part of the stand-in for the Unity engine: components, behaviours, transforms and coroutine handles.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_live;
		internal bool m_started;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.m_transform;

		public override string name
		{
			get => m_gameObject.name;
			set => m_gameObject.name = value;
		}

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();

		/// <summary>Whether this component counts as enabled (always, unless it is a Behaviour).</summary>
		internal virtual bool IsEnabled => true;
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		internal override bool IsEnabled => m_enabled;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				m_enabled = value;
				if (!value)
				{
					Runtime.Deactivate(this, false);
				}
				else if (m_gameObject.activeInHierarchy)
				{
					Runtime.Activate(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);

		public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutine(routine);
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform()
		{
		}

		public Transform parent => m_parent;
		public int childCount => m_children.Count;

		/// <summary>A plain stored world position; children do not follow their parent.</summary>
		public Vector3 position { get; set; }

		public Transform GetChild(int index) => m_children[index];

		/// <summary>Re-parents; the stored position is kept either way.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			bool was = m_gameObject.activeInHierarchy;
			m_parent?.m_children.Remove(this);
			m_parent = parent;
			parent?.m_children.Add(this);
			if (was != m_gameObject.activeInHierarchy)
			{
				Runtime.SetHierarchyActive(m_gameObject, !was);
			}
		}

		public void SetAsLastSibling()
		{
			m_parent?.m_children.Remove(this);
			m_parent?.m_children.Add(this);
		}
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		/// <summary>Whether a screen point lies in [position - pivot*size, position + (1-pivot)*size].</summary>
		internal bool Contains(Vector2 p) => p.x >= position.x + rect.x && p.x <= position.x + rect.x + rect.width
			&& p.y >= position.y + rect.y && p.y <= position.y + rect.y + rect.height;
	}

	/// <summary>A running coroutine: a stack of nested routines and what it waits for.</summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;
		internal int m_frame;
		internal float m_time;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
