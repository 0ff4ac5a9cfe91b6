// Part of the stand-in for the Unity engine: orthographic camera, rays, box colliders and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			float length = direction.magnitude;
			this.direction = length > 0f ? direction / length : direction;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; set; }
	}

	public class Collider : Component
	{
		/// <summary>Disabled colliders are not hit.</summary>
		public bool enabled { get; set; } = true;

		/// <summary>Distance along the ray to this collider, or null when missed.</summary>
		internal virtual float? Intersect(Ray ray) => null;
	}

	/// <summary>An axis-aligned box in world space around transform.position + center.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

		/// <summary>Slab test; a ray starting inside the box hits it at distance 0.</summary>
		internal override float? Intersect(Ray ray)
		{
			Vector3 lo = transform.position + center - size / 2f;
			Vector3 hi = lo + size;
			float near = 0f;
			float far = float.PositiveInfinity;
			foreach ((float o, float d, float min, float max) in new[] { (ray.origin.x, ray.direction.x, lo.x, hi.x),
				(ray.origin.y, ray.direction.y, lo.y, hi.y), (ray.origin.z, ray.direction.z, lo.z, hi.z) })
			{
				// Along an axis the ray does not move on, the slab either holds the whole ray or none of it.
				float t1 = d != 0f ? (min - o) / d : (o >= min ? float.NegativeInfinity : float.PositiveInfinity);
				float t2 = d != 0f ? (max - o) / d : (o <= max ? float.PositiveInfinity : float.NegativeInfinity);
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : null;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest hit whose GameObject's layer is in the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>Every hit, in the order the colliders were created (not sorted by distance).</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Component c in Runtime.s_components)
			{
				if (c is Collider collider && collider.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
					&& collider.Intersect(ray) is float distance && distance <= maxDistance)
				{
					hits.Add(new RaycastHit { collider = collider, distance = distance });
				}
			}
			return hits.ToArray();
		}
	}

	public struct LayerMask
	{
		/// <summary>The project's layers by number; "" marks an unused one.</summary>
		private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "NotMain" };

		public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
	}

	/// <summary>An orthographic camera: orthographicSize is half the view height in world units.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;

		public static Camera[] allCameras => Array.FindAll(Object.FindObjectsOfType<Camera>(), c => c.enabled);

		public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), new Vector3(0f, 0f, 1f));

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 at = transform.position;
			return new Vector3(at.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
				at.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, at.z + position.z);
		}
	}
}
