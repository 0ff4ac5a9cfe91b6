using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Map input: taps, map taps, pans and glides, object drags, keys and wheel, what blocks a touch.</summary>
public class MapInputTests : Harness
{
	/// <summary>
	/// Records each message in arrival order. Skip and Draggable set how it answers TouchStart and
	/// CanDrag.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public string Got = "";
		public bool Draggable, Skip;
		void TouchStart(GameInputControl c) { Got += "TouchStart "; if (Skip) c.SkipThisObject(); }
		void Tap() => Got += "Tap ";
		void CanDrag(GameInputControl c) { Got += "CanDrag "; if (Draggable) c.ObjectIsDraggable(); }
		void Drag() => Got += "Drag ";
		void StopDrag() => Got += "StopDrag ";
		void Delete() => Got += "Delete ";
	}

	private readonly Camera m_cam;

	public MapInputTests()
	{
		m_cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraController)).GetComponent<Camera>();
		m_cam.cullingMask = LayerMask.GetMask("Default");
		new GameObject("UI Camera", typeof(Camera)).GetComponent<Camera>().cullingMask = LayerMask.GetMask("UI");
		new GameObject("EventSystem", typeof(EventSystem), typeof(GameInputControl));
	}

	private static Receiver Thing(int layer = 0)
	{
		GameObject obj = new GameObject("thing", typeof(BoxCollider), typeof(Receiver));
		obj.layer = layer;
		return obj.GetComponent<Receiver>();
	}

	/// <summary>
	/// Every pointer step is on row y = 360, and each step runs exactly one frame.
	/// </summary>
	private static void Move(float x, bool down)
	{
		Host.SetMouse(new Vector3(x, 360));
		Host.SetMouseButton(0, down);
		Host.Frame();
	}

	/// <summary>
	/// Every point but the last is held and the last releases, so Touch(640, 640) is a press and
	/// release in place.
	/// </summary>
	private static void Touch(params float[] xs)
	{
		for (int i = 0; i < xs.Length; i++)
		{
			Move(xs[i], i < xs.Length - 1);
		}
	}

	private string At => m_cam.transform.position.ToString();

	[Fact]
	public void TouchTapsObjectOrMapAndDragPastThresholdPansThenGlidesUntilMapTap()
	{
		Receiver thing = Thing();
		string tapped = "";
		EventManager.Game.MapTapped += (world, screen) => tapped += world;
		// A tap on the object at screen centre reaches only the object. The tap at x = 100 hits
		// nothing, so it becomes a map tap.
		Touch(640, 640);
		Touch(100, 100);
		Assert.Equal("TouchStart Tap ", thing.Got);
		// With orthographic size 5 on a 720-pixel-high screen, 540 px left of centre is 540 * 10 /
		// 720 = 7.5 units.
		Assert.Equal("(-7.50, 0.00, 0.00)", tapped);

		// A drag that starts on a non-draggable object pans the camera against the pointer, so
		// moving right sends the camera left.
		Touch(640, 680, 740, 800);
		Assert.Equal("TouchStart Tap TouchStart CanDrag ", thing.Got);
		Assert.Equal("(-0.83, 0.00, 0.00)", At);
		float[] x = new float[3];
		// After release the camera keeps gliding, and each frame's step is smaller than the last.
		for (int i = 0; i < 3; i++, Host.Frame())
		{
			x[i] = m_cam.transform.position.x;
		}
		Assert.True(x[0] - x[1] > x[1] - x[2] && x[1] - x[2] > 0f);
		// A map tap ends the glide at once.
		Touch(100, 100);
		string stopped = At;
		Host.Frame(3);
		Assert.Equal(stopped, At);
	}

	[Fact]
	public void DraggableObjectIsDraggedScrollsAtTheEdgeAndIsDeletedWithoutStopDrag()
	{
		Receiver thing = Thing();
		thing.Draggable = true;
		// The draggable object gets Drag and then StopDrag on release, and the camera stays put.
		Touch(640, 700, 760);
		Host.Frame();
		Assert.Equal("TouchStart CanDrag Drag StopDrag ", thing.Got);
		Assert.Equal("(0.00, 0.00, 0.00)", At);

		Move(640, true);
		// Holding near the right edge while dragging an object scrolls the camera right.
		Move(1270, true);
		Assert.True(m_cam.transform.position.x > 0.3f);
		// Delete during a drag sends Delete, and the later release sends no StopDrag.
		Host.SetKey(KeyCode.Delete, true);
		Host.Frame();
		Move(1270, false);
		Assert.Equal("TouchStart CanDrag Drag StopDrag TouchStart CanDrag Drag Delete ", thing.Got);
	}

	[Fact]
	public void ArrowsPanAndKeysOrWheelZoomWithinLimits()
	{
		// One frame of an arrow key moves the camera 0.28 units along its axis.
		foreach ((KeyCode key, string moved) in new[] { (KeyCode.LeftArrow, "(-0.28, 0.00, 0.00)"), (KeyCode.RightArrow, "(0.28, 0.00, 0.00)"), (KeyCode.UpArrow, "(0.00, 0.28, 0.00)"), (KeyCode.DownArrow, "(0.00, -0.28, 0.00)") })
		{
			Vector3 from = m_cam.transform.position;
			Host.SetKey(key, true);
			Host.Frame();
			Host.SetKey(key, false);
			Assert.Equal(moved, (m_cam.transform.position - from).ToString());
		}
		string sizes = "";
		// A and Z change the size by 0.35 per frame. Wheel 0.1 changes it by 1.5 per frame. Size
		// stays within 2 to 20.
		foreach ((KeyCode key, float wheel, int frames) in new[] { (KeyCode.A, 0f, 1), (KeyCode.Z, 0f, 1), (KeyCode.Z, 0f, 200), (KeyCode.None, 0.1f, 1), (KeyCode.None, 0.1f, 200), (KeyCode.None, -0.1f, 1) })
		{
			Host.SetKey(key, true);
			Host.SetAxis("Mouse ScrollWheel", wheel);
			Host.Frame(frames);
			Host.SetKey(key, false);
			sizes += (int)System.Math.Round(m_cam.orthographicSize * 100) + " ";
		}
		Assert.Equal("465 500 2000 1850 200 350 ", sizes);
	}

	[Fact]
	public void TouchGoesToUiLayerFirstThenNearestObjectPassesOnWhenSkippedAndNowhereUnderUiOrWhenLocked()
	{
		// Both colliders lie under the pointer. Only the nearer one (z = 2) gets the touch.
		Receiver far = Thing(), near = Thing();
		far.transform.position = new Vector3(-7.5f, 0f, 5f);
		near.transform.position = new Vector3(-7.5f, 0f, 2f);
		Touch(100, 100);
		Assert.Equal("/TouchStart Tap ", far.Got + "/" + near.Got);

		// Every object here sits at the origin. The layer 5 object, seen only by the UI camera, is
		// asked first.
		Receiver skipper = Thing(), world = Thing(), ui = Thing(5);
		skipper.Skip = true;
		// A drag that starts on the UI-layer object ends as a Tap and does not pan.
		Touch(640, 700, 760);
		Host.Frame();
		Assert.Equal("TouchStart Tap ", ui.Got);
		Assert.Equal("", world.Got);
		Assert.Equal("(0.00, 0.00, 0.00)", At);

		// Skipper calls SkipThisObject, so the touch passes on to the next object under the
		// pointer.
		ui.gameObject.SetActive(false);
		Touch(640, 640);
		Assert.Equal("TouchStart ", skipper.Got);
		Assert.Equal("TouchStart Tap ", world.Got);

		// A RectTransform over the pointer stops the touch from reaching world objects.
		GameObject panel = new GameObject("panel", typeof(RectTransform));
		panel.transform.position = new Vector3(640, 360);
		((RectTransform)panel.transform).sizeDelta = new Vector2(100, 100);
		Touch(640, 640);
		panel.SetActive(false);
		// While input is locked, neither the touch nor the held arrow key has any effect.
		GameSystem.InputLock();
		Host.SetKey(KeyCode.LeftArrow, true);
		Touch(640, 640);
		GameSystem.InputUnlock();
		Assert.Equal("TouchStart Tap ", world.Got);
		Assert.Equal("(0.00, 0.00, 0.00)", At);
	}
}
