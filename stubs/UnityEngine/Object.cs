// Part of the stand-in for the Unity engine: the base object, with destroy, clone and find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;

		public virtual string name { get; set; } = "";

		/// <summary>Destroys the object at the end of the current frame (or of the next one outside a frame).</summary>
		public static void Destroy(Object obj)
		{
			if (obj && !Runtime.s_pendingDestroy.Contains(obj))
			{
				Runtime.s_pendingDestroy.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).m_keepOnLoad = true;

		/// <summary>
		/// Clones a GameObject (or a component's GameObject) with its components and children, as an active-like-the-original
		/// root; references into the cloned hierarchy are remapped to the clones.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = (original as Component)?.gameObject ?? (GameObject)(Object)original;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component from)
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			clone.m_activeSelf = source.m_activeSelf;
			if (clone.activeInHierarchy)
			{
				Runtime.SetHierarchyActive(clone, true);
			}
			return (T)map[original];
		}

		/// <summary>Builds the clone under an inactive root, so no Awake runs before the fields are copied.</summary>
		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name) { m_activeSelf = false, tag = source.tag, layer = source.layer };
			clone.transform.SetParent(parent, true);
			clone.m_activeSelf = parent is not null && source.m_activeSelf;
			map[source] = clone;
			foreach (Component c in source.m_components)
			{
				map[c] = c.GetType() == typeof(Transform) ? clone.transform : clone.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform.m_children)
			{
				CloneTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		/// <summary>Copies the fields declared between the component's type and the engine's base classes.</summary>
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform t)
			{
				((Transform)to).position = t.position;
			}
			if (from is Behaviour b)
			{
				((Behaviour)to).m_enabled = b.m_enabled;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			Type[] stops = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Transform) };
			for (Type type = from.GetType(); !stops.Contains(type); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					field.SetValue(to, Remap(field.GetValue(from), map));
				}
			}
		}

		/// <summary>Maps objects inside the cloned hierarchy to their clones; arrays and lists are copied, then remapped.</summary>
		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				return map.GetValueOrDefault(o, o);
			}
			bool isList = value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>);
			IList list = value is Array array ? (IList)array.Clone() : isList ? (IList)Activator.CreateInstance(value.GetType(), value) : null;
			for (int i = 0; i < (list?.Count ?? 0); i++)
			{
				list[i] = list[i] is Object item ? map.GetValueOrDefault(item, item) : list[i];
			}
			return list ?? value;
		}

		/// <summary>Live objects of type T on active GameObjects, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			IEnumerable<Object> objects = typeof(T).IsAssignableFrom(typeof(GameObject)) ? Runtime.s_objects : Enumerable.Empty<Object>();
			return objects.Concat(Runtime.s_components).Where(o => ((o as Component)?.gameObject ?? (GameObject)o).activeInHierarchy).OfType<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>A destroyed object equals null.</summary>
		public static bool operator ==(Object a, Object b) => a is null || b is null ? !a && !b : ReferenceEquals(a, b);

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;

		public override bool Equals(object other) => other is Object o ? this == o : other is null && m_destroyed;

		public override int GetHashCode() => base.GetHashCode();
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver, DontRequireReceiver
	}
}
