/*
 * Turns mouse input into touch gestures for a map-style game: a press is dropped if any
 * event-system hit is not tagged TutorialBlock, otherwise it goes to a UI collider, else to the
 * nearest touchable world object, else it is reported as a map tap. Update checks the global
 * locks, applies keyboard and scroll camera controls, then drives BeginTouch, MoveTouch and
 * EndTouch through the shared touchInfo state. Objects are told what happens through SendMessage
 * (TouchStart, CanDrag, Drag, Tap, StopDrag, Delete) and may call SkipThisObject or
 * ObjectIsDraggable while handling those messages. Moving past the drag threshold turns a tap into
 * a camera pan or an object drag, and a drag near the screen edge also scrolls the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameInputControl : MonoBehaviour
{

	#region Helper Classes
	#endregion //Helper Classes

	#region Variables

	/// <summary>
	/// Pixel distance from the press point, on either axis, beyond which a press stops being a tap;
	/// each axis is checked on its own, so the tap area is an 80 by 80 square.
	/// </summary>
	[SerializeField]
	private float m_dragThreshold = 40.0f;
	/// <summary>
	/// Layer names that pick the world and UI cameras through Utils.GetCameraForLayer and build the
	/// raycast masks.
	/// </summary>
	[SerializeField]
	private string m_worldMask = "Default";
	[SerializeField]
	private string m_worldNotMask = "NotMain";
	[SerializeField]
	private string m_uiMask = "UI";
	#endregion //Variables

	#region Properties
	#endregion //Properties

	#region Unity Functions

	/// <summary>
	/// State of the current press: BeginTouch sets it, EndTouch clears it, and MoveTouch and Update
	/// read it across frames.
	/// </summary>
	private TouchInfo touchInfo;
	/// <summary>
	/// Number of Update calls to skip before input is read; each skipped frame lowers it by one.
	/// </summary>
	private int delayInput = 0;
	[SerializeField]
	private bool showingDebug;
	private bool inputLocked;

	private bool allowInput = true;
	private string lastObjectHit = string.Empty;
	#endregion //Unity Functions

	#region Handling Touch
	/// <summary>
	/// Starts a press at a screen position. A single event-system hit not tagged TutorialBlock
	/// leaves the press inactive and returns, so Update ignores it until the next button-down.
	/// </summary>
	private void BeginTouch(Vector3 loc)
	{
		List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();

		PointerEventData pointData = new PointerEventData(EventSystem.current);
		pointData.position = loc;
		EventSystem.current.RaycastAll(pointData, results);
		if (showingDebug) Debug.Log("INPUT - event system > 0 " + results.Count);

		for (int i = 0; i < results.Count; i++)
		{
			if (results[i].gameObject != null)
			{
				if (!results[i].gameObject.CompareTag("TutorialBlock"))
				{
					touchInfo.isActive = false;
					return; // STOP - blocked by an event system 
				}
			}

		}
		// Every field is reset so nothing carries over from the previous press; isTap starts true
		// and only MoveTouch clears it.
		touchInfo.touchLoc = loc;
		touchInfo.isActive = true;
		touchInfo.objectHit = null;
		touchInfo.isUI = false;
		touchInfo.isTap = true;
		touchInfo.lastDelta = Vector3.zero;
		touchInfo.lastLoc = loc;
		touchInfo.objectDrag = false;

		if (showingDebug) Debug.Log("INPUT - lock check " + lockCount);
		// With lockCount above zero the press is still tracked, but no object or the map receives
		// it.
		if (lockCount <= 0)
		{
			// Check for UI Hit

			RaycastHit uiHit = new RaycastHit();
			Camera mainCamera = Utils.GetCameraForLayer(m_worldMask, m_worldNotMask);
			Camera uiCamera = Utils.GetCameraForLayer(m_uiMask, m_worldMask);

			// Focus on UI first
			Ray uiRay = uiCamera.ScreenPointToRay(touchInfo.touchLoc);
			// Only colliders on the UI layer count; NameToLayer gives the layer index and the
			// shift turns it into a one-bit mask.
			if (Physics.Raycast(uiRay, out uiHit, Mathf.Infinity, 1 << LayerMask.NameToLayer(m_uiMask)))
			{
				touchInfo.isUI = true;
				touchInfo.objectHit = uiHit.collider.gameObject;
				if (touchInfo.objectHit != null)
				{

					if (showingDebug) Debug.Log("INPUT - hit a ui object " + uiHit.collider.gameObject.name);
					touchInfo.objectHit.SendMessage("TouchStart", this, SendMessageOptions.DontRequireReceiver);
				}

			}

			// Hit Raycast Object

			if (!touchInfo.isUI)
			{
				// World objects are tried only when the UI ray found nothing.
				uiRay = mainCamera.ScreenPointToRay(touchInfo.touchLoc);

				// Physics.RaycastAll returns hits unsorted, so they are walked nearest first.
				RaycastHit[] taps = Physics.RaycastAll(uiRay, Mathf.Infinity, 1 << LayerMask.NameToLayer(m_worldMask));
				System.Array.Sort(taps, (a, b) => a.distance.CompareTo(b.distance));
				// SendMessage runs receivers at once, so a TouchStart handler that calls
				// SkipThisObject sets this flag before it is checked; that hit is passed over and
				// the flag is cleared. For example, with hits A then B, if A skips, B becomes
				// objectHit, though both got TouchStart.
				skipObject = false;
				for (int i = 0; i < taps.Length; i++)
				{
					if (taps[i].collider.gameObject != null)
					{
						// Hits the tutorial does not allow get no message at all.
						bool canTouch = Tutorial.TutorialController.CanTouch(taps[i].collider.gameObject);
						if (canTouch)
						{
							taps[i].collider.gameObject.SendMessage("TouchStart", this, SendMessageOptions.DontRequireReceiver);

							if(!skipObject)
							{
								if (showingDebug) Debug.Log("INPUT - hit a game object unskipped " + taps[i].collider.gameObject.name);
								touchInfo.objectHit = taps[i].collider.gameObject;
								break;
							}
							else
							{
								skipObject = false;
							}
						}
					}
				}
				// Hit World
				if (touchInfo.objectHit == null)
				{
					// If no object took the press, it counts as a map tap at the world point under
					// the cursor, and any camera glide stops.
					if (showingDebug) Debug.Log("INPUT - hit map ");
					if (!Tutorial.TutorialController.MapInputLocked())
					{
						EventManager.Game.OnMapTapped(mainCamera.ScreenToWorldPoint(touchInfo.touchLoc), touchInfo.touchLoc);
						CameraController.instance.StopGlide();
					}
				}
			}

		}
	}
	private bool skipObject = false;
	/// <summary>
	/// Called by a TouchStart receiver to pass the press to the next hit along the ray.
	/// </summary>
	public void SkipThisObject()
	{
		skipObject = true;
	}
	/// <summary>
	/// Called back by a receiver so that later moves drag the object instead of panning the camera.
	/// </summary>
	public void ObjectIsDraggable()
	{
		touchInfo.objectDrag = true;
	}
	private int lockCount = 0;
	/// <summary>
	/// Runs every frame the button stays held; delta is the movement since the previous frame. UI
	/// presses never turn into drags.
	/// </summary>
	private void MoveTouch(Vector3 loc, Vector2 delta)
	{

		if (!touchInfo.isUI && touchInfo.isTap)
		{
			// Example: a press at (100,100) that is now at (130,145) has moved 45 on y, which is
			// more than 40, so the tap ends and objectHit gets CanDrag, once per press because
			// isTap stays false.
			if (Mathf.Abs(loc.x - touchInfo.touchLoc.x) > m_dragThreshold || Mathf.Abs(loc.y - touchInfo.touchLoc.y) > m_dragThreshold)
			{
				touchInfo.isTap = false;
				if (touchInfo.objectHit != null)
				{
					touchInfo.objectHit.SendMessage("CanDrag", this, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		if (!touchInfo.isTap && !touchInfo.isUI && lockCount <= 0)
		{
			// Without a draggable object, this frame's delta pans the camera.
			if (!touchInfo.objectDrag)
			{
				if (!Tutorial.TutorialController.MapInputLocked())
				{
					CameraController.instance.WorldMove(delta, true);
				}

			}
			else
			{
				if (touchInfo.objectHit != null)
				{
					touchInfo.objectHit.SendMessage("Drag", SendMessageOptions.DontRequireReceiver);
				}
				// Maps the pointer to -1..1 from the screen centre on each axis; edge scrolling
				// starts once the squared length reaches 0.3, about 0.55 from the centre.
				screenPos.x = loc.x / (Screen.width * 0.5f) - 1;
				screenPos.y = loc.y / (Screen.height * 0.5f) - 1;

				if (screenPos.sqrMagnitude >= 0.3f)
				{
					// Speed grows with distance and the direction flips: at x = 1 the factor is -4
					// and at x = 0.5 it is -1, so at the right edge the camera moves by -1200 *
					// deltaTime in x.
					screenPos.x *= -Mathf.Pow(4, Mathf.Abs(screenPos.x));
					screenPos.y *= -Mathf.Pow(4, Mathf.Abs(screenPos.y));
					CameraController.instance.WorldMove(screenPos * 300f * Time.deltaTime, true);
				}
			}
		}

		// Stored every frame so Update can compute the next delta and the release delta.
		touchInfo.lastDelta = loc - touchInfo.lastLoc;
		touchInfo.lastLoc = loc;
	}
	private bool cancelInput = false;
	private Vector2 screenPos;
	/// <summary>
	/// Ends a press. A press that never passed the threshold sends Tap to its object; a moved map
	/// pan ends with a camera slide using the last frame's movement.
	/// </summary>
	private void EndTouch(Vector2 delta)
	{
		if (touchInfo.isTap)
		{
			if (touchInfo.objectHit != null)
			{
				lastObjectHit = touchInfo.objectHit.name;
				touchInfo.objectHit.SendMessage("Tap", SendMessageOptions.DontRequireReceiver);

			}
		}
		else
		{
			if (!touchInfo.isUI && !touchInfo.objectDrag && lockCount <= 0)
			{
				if (!Tutorial.TutorialController.MapInputLocked())
				{
					CameraController.instance.WorldSlide(delta);
				}
			}
		}
		// A drag ends with StopDrag before the state is cleared.
		if (touchInfo.objectDrag)
		{
			touchInfo.objectHit.SendMessage("StopDrag", SendMessageOptions.DontRequireReceiver);
		}
		touchInfo.objectDrag = false;
		touchInfo.isActive = false;
		touchInfo.objectHit = null;
		touchInfo.isUI = false;
		touchInfo.lastDelta = Vector3.zero;

	}

	/// <summary>
	/// Ends an active press right away with zero movement, so a pan gives no slide but a tap still
	/// sends Tap.
	/// </summary>
	public void CancelInput()
	{
		if (touchInfo.isActive)
		{
			this.EndTouch(Vector3.zero);
		}
	}
	#endregion //Handling Touch

	/// <summary>
	/// Global locks or a missing camera controller skip the whole frame, including any press in
	/// progress; the press continues once they clear.
	/// </summary>
	public void Update()
	{
		if (showingDebug) Debug.Log("INPUT - update " + allowInput + " " + GameSystem.IsInputLocked() + " " + MenuController.ShouldLockInput());
		if (!allowInput || GameSystem.IsInputLocked() || MenuController.ShouldLockInput() || !CameraController.Exists())
		{
			return;
		}


		if (delayInput > 0)
		{
			--delayInput;
			if (delayInput < 0)
				delayInput = 0;

			return;
		}

		//Keyboard Controls
		if (!Tutorial.TutorialController.MapInputLocked())
		{
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				CameraController.instance.WorldTranslate(-1000.0f * Time.deltaTime, 0);
			}
			if (Input.GetKey(KeyCode.RightArrow))
			{
				CameraController.instance.WorldTranslate(1000.0f * Time.deltaTime, 0);
			}

			if (Input.GetKey(KeyCode.UpArrow))
			{
				CameraController.instance.WorldTranslate(0, 1000.0f * Time.deltaTime);
			}
			if (Input.GetKey(KeyCode.DownArrow))
			{
				CameraController.instance.WorldTranslate(0, -1000.0f * Time.deltaTime);
			}

			// Plus, equals or A pass a negative amount to CameraScale, and minus, underscore or Z
			// pass a positive one.
			if (Input.GetKey(KeyCode.Plus) ||
				Input.GetKey(KeyCode.KeypadPlus) ||
				Input.GetKey(KeyCode.Equals) ||
				Input.GetKey(KeyCode.A))
			{

				// Floor and ceil keep every step at least one whole unit: at deltaTime 0.016, -5.6
				// floors to -6 and 5.6 ceils to 6.
				CameraController.instance.CameraScale(Mathf.FloorToInt(-350.0f * Time.deltaTime));
			}
			if (Input.GetKey(KeyCode.Minus) ||
				Input.GetKey(KeyCode.KeypadMinus) ||
				Input.GetKey(KeyCode.Underscore) ||
				Input.GetKey(KeyCode.Z))
			{

				CameraController.instance.CameraScale(Mathf.CeilToInt(350.0f * Time.deltaTime));
			}

			//Mouse Scroll
			if (Input.GetAxis("Mouse ScrollWheel") < 0f)
			{ // back
				CameraController.instance.CameraScale(Mathf.CeilToInt(1500.0f * Time.deltaTime));
			}
			if (Input.GetAxis("Mouse ScrollWheel") > 0f)
			{ // forward
				CameraController.instance.CameraScale(Mathf.FloorToInt(-1500.0f * Time.deltaTime));
			}
		}

		// Delete is handled only during a drag; the object gets Delete and the press is cleared
		// without StopDrag, so the later release is ignored.
		if (Input.GetKey(KeyCode.Delete) && !touchInfo.isTap && touchInfo.objectDrag && touchInfo.objectHit != null)
		{
			touchInfo.objectHit.SendMessage("Delete", SendMessageOptions.DontRequireReceiver);
			touchInfo.objectDrag = false;
			touchInfo.isActive = false;
			touchInfo.objectHit = null;
			touchInfo.isUI = false;
		}
		// A new press starts only when no press is active.
		if (Input.GetMouseButtonDown(0)) // MouseDown
		{
			if (!touchInfo.isActive)
			{
				BeginTouch(Input.mousePosition);
			}
		}
		else if (touchInfo.isActive)
		{
			// The release uses the movement since the last MoveTouch as the slide delta.
			if (!Input.GetMouseButton(0))
			{
				// MouseRelease
				EndTouch(Input.mousePosition - touchInfo.lastLoc);
			}
			else
			{
				MoveTouch(Input.mousePosition,Input.mousePosition - touchInfo.lastLoc);
			}
		}
	}

}
