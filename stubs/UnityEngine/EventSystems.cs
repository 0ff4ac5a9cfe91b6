// Part of the stand-in for the Unity engine: the event system's pointer raycast over RectTransforms.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem s_current;

		/// <summary>The last enabled event system; null once it is disabled.</summary>
		public static EventSystem current => s_current;

		private void OnEnable()
		{
			s_current = this;
		}

		private void OnDisable()
		{
			if (ReferenceEquals(s_current, this))
			{
				s_current = null;
			}
		}

		/// <summary>Every active GameObject whose RectTransform's screen area contains the pointer, in creation order.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (GameObject go in Runtime.s_objects)
			{
				if (go.activeInHierarchy && go.transform is RectTransform rect && rect.Contains(eventData.position))
				{
					raycastResults.Add(new RaycastResult { gameObject = go });
				}
			}
		}
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
