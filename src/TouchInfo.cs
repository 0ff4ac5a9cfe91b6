using UnityEngine;

/// <summary>
/// The state of the current press on the map.
/// </summary>
public struct TouchInfo
{
	public Vector3 touchLoc;
	public Vector3 lastLoc;
	public Vector3 lastDelta;
	public bool isActive;
	public bool isTap;
	public bool isUI;
	public bool objectDrag;
	public GameObject objectHit;
	public GameObject objectHover;
}
