/*
 * Shifts a UI element's RectTransform position and sizeDelta, and its LayoutElement minimum size,
 * by serialized offsets. Awake and OnEnable both run DoCheck, which calls CheckForMod. The mod_
 * flags and old_ fields persist between calls so each run first removes the offsets it applied
 * before, letting repeated enables apply offsets without stacking.
 */
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class IPhoneXTransform : MonoBehaviour 
{
	RectTransform rect;
	LayoutElement layout;

	[SerializeField] private float m_xOffset;
	[SerializeField] private float m_yOffset;
	[SerializeField] private float m_widthOffset;
	[SerializeField] private float m_heightOffset;
	[SerializeField] private float m_minWidthOffset;
	[SerializeField] private float m_minHeightOffset;

	/// <summary>
	/// Once set, these flags are never cleared, so later runs keep subtracting the recorded old
	/// offsets for that group.
	/// </summary>
	bool mod_position = false;
	bool mod_size = false;
	bool mod_min = false;

	/// <summary>
	/// These hold the offsets last applied. For example, with x at 100 and m_xOffset 10, x becomes
	/// 110; if m_xOffset is later 5, the next run gives 110 - 10 + 5 = 105.
	/// </summary>
	float old_xOffset;
	float old_yOffset;
	float old_widthOffset;
	float old_heightOffset;
	float old_minWidthOffset;
	float old_minHeightOffset;

	void Awake()
	{
		rect = GetComponent<RectTransform> ();
		layout = GetComponent<LayoutElement> ();
		DoCheck ();
	}

	void OnEnable()
	{
		rect = GetComponent<RectTransform> ();
		layout = GetComponent<LayoutElement> ();
		DoCheck ();
	}

	/// <summary>
	/// This adds a LayoutElement when none exists, so the minimum-size writes have a target.
	/// </summary>
	void CheckForLayout()
	{
		layout = GetComponent<LayoutElement> ();

		if(layout == null)
		{
			layout = gameObject.AddComponent<LayoutElement> ();
		}
	}

	int checkIn = 0;
	void DoCheck()
	{
		CheckForMod ();
	}

	bool CheckForDevice()
	{
		bool isTrue = false;

		return !isTrue;
	}

	/// <summary>
	/// This returns with no change whenever CheckForDevice returns true.
	/// </summary>
	void CheckForMod()
	{
		if(CheckForDevice())
		{
			return;
		}
		Vector3 newPosition = rect.position;
		Vector2 newSize = rect.sizeDelta;
		// Minimums start at 0 when there is no LayoutElement yet.
		float newMinWidth = 0;
		float newMinHeight = 0;
		if(layout != null)
		{
			newMinWidth = layout.minWidth;
			newMinHeight = layout.minHeight;
		}

		if(mod_position)
		{
			newPosition.x -= old_xOffset;
			newPosition.y -= old_yOffset;
		}
		if(mod_size)
		{
			newSize.x -= old_widthOffset;
			newSize.y -= old_heightOffset;
		}
		if(mod_min)
		{
			newMinWidth -= old_minWidthOffset;
			newMinHeight -= old_minHeightOffset;
		}

		// These are recorded before being added, so the next run undoes exactly these amounts.
		old_xOffset = m_xOffset;
		old_yOffset = m_yOffset;
		old_widthOffset = m_widthOffset;
		old_heightOffset = m_heightOffset;
		old_minWidthOffset = m_minWidthOffset;
		old_minHeightOffset = m_minHeightOffset;

		// Near-zero offsets are skipped, but a flag set on an earlier run still writes back the
		// value with the old offset removed.
		if(!Mathf.Approximately (m_xOffset, 0))
		{
			newPosition.x += m_xOffset;
			mod_position = true;
		}
		if(!Mathf.Approximately (m_yOffset, 0))
		{
			newPosition.y += m_yOffset;
			mod_position = true;
		}

		if(!Mathf.Approximately (m_widthOffset, 0))
		{
			newSize.x += m_widthOffset;
			mod_size = true;
		}
		if(!Mathf.Approximately (m_heightOffset, 0))
		{
			newSize.y += m_heightOffset;
			mod_size = true;
		}

		if(!Mathf.Approximately (m_minWidthOffset, 0))
		{
			newMinWidth += m_minWidthOffset;
			mod_min = true;
		}
		if(!Mathf.Approximately (m_minHeightOffset, 0))
		{
			newMinHeight += m_minHeightOffset;
			mod_min = true;
		}

		if(mod_position)
		{
			rect.position = newPosition;
		}
		if(mod_size)
		{
			rect.sizeDelta = newSize;
		}
		if(mod_min)
		{
			// The layout can be null here if none existed at Awake or OnEnable.
			CheckForLayout();
			layout.minWidth = newMinWidth;
			layout.minHeight = newMinHeight;
		}
	}
}
