/*
 * Turns mouse and keyboard input into touch gestures over a world camera. A press raycasts against
 * one layer to pick an object, and movement past a threshold turns the tap into a drag that either
 * pans the camera or moves that object. A release then sends a tap, a camera slide or a drag end.
 * Objects are told through SendMessage with receivers optional, while panning, zoom and glide
 * stops go to a PerceptionCameraController on the same object. All gesture state sits in one
 * shared TouchInfo, and Start must run before input so the camera and controller references are
 * set.
 */
using UnityEngine;

namespace Perception {
	public class PerceptionInputController : MonoBehaviour {

		private Camera m_worldCamera;
		private RectTransform m_cameraRegion;
		/// <summary>
		/// Screen distance, checked on each axis separately, that the pointer must move from the
		/// press before it stops being a tap; with 40, a move of 30 right and 45 up is a drag.
		/// </summary>
		[SerializeField]
		private float m_dragThreshold = 40.0f;
		/// <summary>
		/// Layer name given to LayerMask.GetMask for every raycast, so only colliders on this layer
		/// can be pressed, released on or hovered.
		/// </summary>
		[SerializeField]
		private string m_worldMask = "Default";

		private TouchInfo m_touchInfo;
		private int m_delayInput = 0;
		private bool m_allowInput = true;
		private bool m_allowTouch = true;
		private bool m_hoverEvents = false;
		private string m_lastObjectHit = string.Empty;

		private RaycastHit m_hit;
		private Ray m_ray;

		private UnityEngine.UI.CanvasScaler m_canvasScaler;

		private PerceptionCameraController m_cameraController	= null;


		//map touch lock
		private bool m_inputLocked = false;
		/// <summary>
		/// When above zero, BeginTouch picks no object and MoveHover returns early.
		/// </summary>
		private int m_lockCount = 0;

		private bool m_log = false;

		public TouchInfo Touch { get { return m_touchInfo; } }

		/// <summary>
		/// When false, Update still handles keys but returns before the touch and hover steps.
		/// </summary>
		public void ToggleTouch( bool allowInput )
		{
			m_allowTouch = allowInput;
		}

		public bool TouchLocked()
		{
			return !m_allowTouch;
		}

		public void SetHoverEvents( bool enabled )
		{
			m_hoverEvents = enabled;
		}

		/// <summary>
		/// The rect must not be null. Its canvas scaler feeds the corner offset that makes ray
		/// positions relative to this region.
		/// </summary>
		public void SetCameraRegion( RectTransform rect )
		{
			m_cameraRegion = rect;
			m_canvasScaler = Utils.GetCanvasScalerForObject( rect.gameObject );
		}

		void Start()
		{
			m_cameraController = transform.GetComponent<PerceptionCameraController>();
			m_worldCamera = transform.GetComponent<Camera>();
		}


		public void BeginTouch( Vector3 loc ) 
		{
			m_touchInfo.touchLoc 	= loc;
			m_touchInfo.isActive 	= true;
			m_touchInfo.objectHit 	= null;
			m_touchInfo.isTap 		= true;
			m_touchInfo.lastLoc 	= loc;
			m_touchInfo.objectDrag 	= false;

			// Under a lock the touch still starts but picks no object, so a following drag pans
			// the camera.
			if ( m_lockCount <= 0 )
			{
				m_hit = new RaycastHit();

				if ( m_cameraRegion != null )
				{
					// The region position is scaled, then width and height times pivot are
					// subtracted to reach its lower-left corner. For example, x 500 at scale 1
					// with width 400 and pivot 0.5 gives 300.
					Vector3 cornerAdjust = m_cameraRegion.position * Utils.GetOutputScale( m_canvasScaler );
					cornerAdjust.x -= m_cameraRegion.rect.width * m_cameraRegion.pivot.x;
					cornerAdjust.y -= m_cameraRegion.rect.height * m_cameraRegion.pivot.y;
					m_ray = m_worldCamera.ScreenPointToRay( m_touchInfo.touchLoc - cornerAdjust );
				}
				else
					m_ray = m_worldCamera.ScreenPointToRay( m_touchInfo.touchLoc );

				if ( Physics.Raycast( m_ray, out m_hit, Mathf.Infinity, LayerMask.GetMask( m_worldMask ) ) )
				{
					// A miss leaves objectHit null as set above, so the following drag then pans
					// the camera instead of moving an object.
					m_touchInfo.objectHit = m_hit.collider.gameObject;
					if ( m_touchInfo.objectHit != null )
						m_touchInfo.objectHit.SendMessage( "TouchStart", SendMessageOptions.DontRequireReceiver );
				}
			}

			// Runs on every press, locked or not.
			m_cameraController.StopGlide();
		}

		/// <summary>
		/// CanDrag is sent with this controller as its argument, so a receiver can call this to
		/// take the rest of the drag as Drag messages instead of camera pans.
		/// </summary>
		public void ObjectIsDraggable() 
		{
			m_touchInfo.objectDrag = true;
		}

		public void MoveTouch( Vector3 loc, Vector2 delta ) 
		{
			if ( m_touchInfo.isTap ) 
			{
				if ( Mathf.Abs( loc.x - m_touchInfo.touchLoc.x ) > m_dragThreshold || Mathf.Abs( loc.y - m_touchInfo.touchLoc.y ) > m_dragThreshold ) 
				{
					m_touchInfo.isTap = false;
					if ( m_touchInfo.objectHit != null )
						m_touchInfo.objectHit.SendMessage( "CanDrag", this, SendMessageOptions.DontRequireReceiver );
				}
			}
			
			// This is a second check rather than an else, so the same move that crosses the
			// threshold already pans or drags.
			if ( !m_touchInfo.isTap ) 
			{
				if ( !m_touchInfo.objectDrag )
					m_cameraController.WorldMove( delta );
				else 
				{
					if ( m_touchInfo.objectHit != null )
						m_touchInfo.objectHit.SendMessage( "Drag", SendMessageOptions.DontRequireReceiver );
				}
			}
			m_touchInfo.lastLoc = loc;
		}

		public void EndTouch( Vector3 position, Vector2 delta ) 
		{
			if ( m_touchInfo.isTap ) 
			{
				if ( m_touchInfo.objectHit != null )
				{
					m_lastObjectHit = m_touchInfo.objectHit.name;
					m_touchInfo.objectHit.SendMessage( "Tap", SendMessageOptions.DontRequireReceiver );
				}
			}
			else
			{
				// Only a drag that began on empty space slides the camera with the release delta.
				// A drag on an object that never claimed it pans but does not slide.
				if ( !m_touchInfo.objectDrag && m_touchInfo.objectHit == null )
					m_cameraController.WorldSlide( delta );
			}

			// The release point is raycast again, so TouchEnd reaches whatever is under the
			// pointer now, which may differ from the pressed object; this ignores the lock.
			m_hit = new RaycastHit();

			if ( m_cameraRegion != null )
			{
				Vector3 cornerAdjust = m_cameraRegion.position * Utils.GetOutputScale( m_canvasScaler );
				cornerAdjust.x -= m_cameraRegion.rect.width * m_cameraRegion.pivot.x;
				cornerAdjust.y -= m_cameraRegion.rect.height * m_cameraRegion.pivot.y;
				m_ray = m_worldCamera.ScreenPointToRay( position - cornerAdjust );
			}
			else
				m_ray = m_worldCamera.ScreenPointToRay( position );

			if ( Physics.Raycast( m_ray, out m_hit, Mathf.Infinity, LayerMask.GetMask( m_worldMask ) ) && m_hit.collider.gameObject != null )
				m_hit.collider.gameObject.SendMessage( "TouchEnd", SendMessageOptions.DontRequireReceiver );

			// StopDrag goes to the pressed object, not to the one under the release point.
			if ( m_touchInfo.objectDrag )
				m_touchInfo.objectHit.SendMessage( "StopDrag", SendMessageOptions.DontRequireReceiver );

			m_touchInfo.objectDrag = false;
			m_touchInfo.isActive = false;
		}

		public void MoveHover( Vector3 position )
		{
			if ( m_hoverEvents )
			{
				if ( m_lockCount > 0 )
					return;

				if ( m_cameraRegion != null )
				{
					Vector3 cornerAdjust = m_cameraRegion.position * Utils.GetOutputScale( m_canvasScaler );
					cornerAdjust.x -= m_cameraRegion.rect.width * m_cameraRegion.pivot.x;
					cornerAdjust.y -= m_cameraRegion.rect.height * m_cameraRegion.pivot.y;
					m_ray = m_worldCamera.ScreenPointToRay( position - cornerAdjust );
				}
				else
					m_ray = m_worldCamera.ScreenPointToRay( position );

				if ( Physics.Raycast( m_ray, out m_hit, Mathf.Infinity, LayerMask.GetMask( m_worldMask ) ) )
				{
					// HoverEnd and HoverStart fire only when the object under the pointer changes,
					// not every frame.
					if ( m_hit.collider.gameObject != m_touchInfo.objectHover )
					{
						if ( m_touchInfo.objectHover != null )
							m_touchInfo.objectHover.SendMessage( "HoverEnd", SendMessageOptions.DontRequireReceiver );

						m_touchInfo.objectHover = m_hit.collider.gameObject;
						if ( m_touchInfo.objectHover != null )
							m_touchInfo.objectHover.SendMessage( "HoverStart", SendMessageOptions.DontRequireReceiver );

					}
				}
				else
				{
					if ( m_touchInfo.objectHover != null )
					{
						m_touchInfo.objectHover.SendMessage( "HoverEnd", SendMessageOptions.DontRequireReceiver );
						m_touchInfo.objectHover = null;
					}
				}
			}
		}

		protected void Update () 
		{
			if ( !m_allowInput )
				return;

			if ( m_delayInput > 0 ) 
			{
				m_delayInput--;
				if ( m_delayInput < 0 ) 
					m_delayInput = 0;
				
				return;
			}

			#region keyboard
			//1.) Input Checks
			if ( Input.GetKey( KeyCode.LeftArrow ) )
				m_cameraController.WorldTranslate( -10, 0, 0 );
			if ( Input.GetKey( KeyCode.RightArrow ) )
				m_cameraController.WorldTranslate( 10, 0, 0 );
			if ( Input.GetKey( KeyCode.UpArrow ) )
				m_cameraController.WorldTranslate( 0, 10, 0 );
			if ( Input.GetKey( KeyCode.DownArrow ) )
				m_cameraController.WorldTranslate( 0, -10, 0 );
				
			// Scroll up or A zooms by -4, and scroll down or Z by 4; holding both keys applies
			// both.
			if ( Input.GetKey( KeyCode.A ) || Input.GetAxis( "Mouse ScrollWheel" ) > 0.0f )
				m_cameraController.CameraScale( -4 );

			if ( Input.GetKey( KeyCode.Z ) || Input.GetAxis( "Mouse ScrollWheel" ) < 0.0f )
				m_cameraController.CameraScale( 4 );

			if ( Input.GetKey ( KeyCode.Delete ) ) 
			{
				// Delete acts only mid-drag of an object. Clearing isActive means a button still
				// held begins a new touch next frame.
				if ( !m_touchInfo.isTap && m_touchInfo.objectDrag && m_touchInfo.objectHit != null )
				{
					m_touchInfo.objectHit.SendMessage( "Delete", SendMessageOptions.DontRequireReceiver );
					m_touchInfo.objectDrag = false;
					m_touchInfo.isActive = false;
					m_touchInfo.objectHit = null;
				}
			}
			#endregion


			#region touch
			//2.) Touch Updates
			if ( !m_allowTouch )
				return;

			// The left mouse button drives the touch cycle: a press with no active touch begins
			// one, and while it is active the button state chooses between move and end.
			if ( !m_touchInfo.isActive && Input.GetMouseButton( 0 ) ) 
			{
				BeginTouch( Input.mousePosition );
			}
			else if ( m_touchInfo.isActive ) 
			{
				if ( !Input.GetMouseButton( 0 ) )
					EndTouch( Input.mousePosition, new Vector2( Input.GetAxis( "Mouse X" ), Input.GetAxis("Mouse Y") ) * 15.0f );
				else
					MoveTouch( Input.mousePosition, new Vector2( Input.GetAxis( "Mouse X" ), Input.GetAxis("Mouse Y") ) * 15.0f );
			}
			#endregion

			// Hover is checked even during a touch, but not when touch is off, since Update
			// returns earlier then.
			MoveHover( Input.mousePosition );
		}
	
	}


}
