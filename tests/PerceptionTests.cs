using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Perception;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Perception.FileDialogueWindow;
using static Perception.FileDialogueWindow.Type;

/// <summary>Perception alerts and AlertPop, file dialogue, camera input (Mouse: positive x held, negative released).</summary>
public class PerceptionTests : Harness
{
	/// <summary>
	/// Static because Probe reports through these fields. The constructor clears them for each
	/// test.
	/// </summary>
	static readonly List<string> s_got = new();
	static bool s_drag;

	class Probe : MonoBehaviour
	{
		void TouchStart() => s_got.Add("TS");
		void Tap() => s_got.Add("Tap");
		void TouchEnd() => s_got.Add("TE");
		void CanDrag(PerceptionInputController c) { s_got.Add("Can"); if (s_drag) c.ObjectIsDraggable(); }
		void Drag() => s_got.Add("Drag");
		void StopDrag() => s_got.Add("Stop");
		void HoverStart() => s_got.Add("HS");
		void HoverEnd() => s_got.Add("HE");
	}

	public PerceptionTests()
	{
		s_got.Clear();
		s_drag = false;
		AlertPop.Destroy();
	}

	static void Pressed(int i) => s_got.Add("" + i);
	static Text T() => new GameObject("t", typeof(Text)).GetComponent<Text>();
	static GameObject G(bool on = true) { GameObject g = new GameObject("g"); g.SetActive(on); return g; }
	static RectTransform R() => new GameObject("r", typeof(RectTransform)).GetComponent<RectTransform>();
	static bool On(object o, string f) => Get<GameObject>(o, f).activeSelf;
	static string Txt(object o, string f) => Get<Text>(o, f).text;

	static AlertWindow Window(bool pop = false)
	{
		// Three button slots with matching texts, and one text holder per AlertType.
		AlertWindow a = Prefab<AlertWindow>("m_title", T(), "m_body", G(false), "m_blocker", G(false), "m_window", R(), "m_buttonList", new List<RectTransform> { R(), R(), R() },
			"m_buttonTexts", new List<Text> { T(), T(), T() }, "m_textFreeScroll", T(), "m_textVert", T(), "m_textCentered", T(), "m_holderFreeScroll", G(), "m_holderVertScroll", G(), "m_holderCentered", G());
		if (pop) a.gameObject.AddComponent<AlertPop>();
		return a;
	}

	/// <summary>
	/// Gives the title (or "-" when hidden), then the blocker, the window size, the visible
	/// holder's text and the labels of the active buttons.
	/// </summary>
	static string Shown(AlertWindow a) => string.Join("|", On(a, "m_body") ? a.Title : "-", On(a, "m_blocker") ? "blocked" : "", Get<RectTransform>(a, "m_window").sizeDelta,
		string.Join(",", new[] { "FreeScroll", "Vert", "Centered" }.Select(h => On(a, "m_holder" + (h == "Vert" ? "VertScroll" : h)) ? Txt(a, "m_text" + h) : "-")),
		string.Join(",", Get<List<RectTransform>>(a, "m_buttonList").Select((r, i) => r.gameObject.activeSelf ? Get<List<Text>>(a, "m_buttonTexts")[i].text : "-")));

	[Fact]
	public void AlertFormsShowTypedMessageButtonsCappedSizeRefuseExtraButtonsCallBackOnceFollowUpStaysShown()
	{
		AlertWindow a = Window();
		string before = Shown(a);
		// Four buttons exceed the three slots, so the window is left unchanged.
		a.Show("X", "m", false, new[] { "1", "2", "3", "4" }, Pressed);
		Assert.Equal(before, Shown(a));
		a.ShowYesNo("Q", "m", false, Pressed);
		Assert.Equal("Q||(240.00, 128.00)|-,-,m|Yes,No,-", Shown(a));
		// Only the first tap calls back, so s_got gets "1" and the tap on 0 is dropped.
		a.ButtonTap(1);
		a.ButtonTap(0);
		a.Show("S", "m", false, new[] { "x", "y", "z" }, Pressed);
		Assert.Equal("S||(240.00, 128.00)|-,-,m|x,y,z", Shown(a));
		a.ButtonTap(2);
		// Each side is capped at 768, so 1000 becomes 768 and 500 stays.
		a.ShowConfirmCancel("C", "f", new Vector2(1000f, 500f), true, Pressed, AlertType.FreeScroll);
		Assert.Equal("C|blocked|(768.00, 500.00)|f,-,-|Confirm,Cancel,-", Shown(a));
		a.ButtonTap(0);
		Assert.StartsWith("-||", Shown(a));
		Assert.Equal(new[] { "1", "2", "0" }, s_got);
		a.ShowAlert("A", "v", new Vector2(300f, 900f), false, null, AlertType.VerticalScroll);
		Assert.Equal("A||(300.00, 768.00)|-,v,-|Okay,-,-", Shown(a));
		// A blocker shows no buttons.
		a.ShowBlocker("B", "b", true);
		Assert.Equal("B|blocked|(240.00, 128.00)|-,-,b|-,-,-", Shown(a));
		// A follow-up alert opened from inside the callback is not closed by the tap that ran it.
		a.ShowAlert("F", "f", false, b => a.ShowAlert("G", "g"));
		a.ButtonTap(0);
		Assert.StartsWith("G|", Shown(a));
	}

	[Fact]
	public void AlertPopShowsLocalizedQueueOneAtATimeOnCloseNextFrameDestroyDrops()
	{
		StartGame();
		AlertWindow a = Window(true);
		// The unreachable base_url makes a connection alert appear ahead of the queued ones.
		Prefab<GasImplementation>("base_url", "file:///nowhere", "m_dontFetchCampaign", true);
		Host.Frame(2);
		foreach (string id in new[] { "b", "c", "d" })
			AlertPop.ShowAlert(id, id, "m" + id, (i, b) => s_got.Add(i + b));
		Host.Frame();
		Assert.StartsWith("Connection problem||(240.00, 128.00)|-,-,Could not get the ad definitions: File not found", Shown(a));
		a.ButtonTap(0);
		Host.Frame();
		Assert.Equal("b||(240.00, 128.00)|-,-,mb|Okay,-,-", Shown(a));
		a.ButtonTap(0);
		Assert.Equal(new[] { "b0" }, s_got);
		// The next queued alert is not shown in the same frame.
		Assert.StartsWith("-|", Shown(a));
		// Destroy drops "c" and "d", so a new window stays hidden.
		AlertPop.Destroy();
		Host.Frame();
		Assert.False(AlertPop.Exists());
		a = Window(true);
		Host.Frame();
		Assert.StartsWith("-|", Shown(a));
	}

	[Fact]
	public void FileDialogueListsOpensGoesUpMarksAnswersFileOrNewSaveNameNothingOnEmptyNameCancelFalse()
	{
		string root = Application.persistentDataPath + "/d";
		Directory.CreateDirectory(root + "/sub");
		File.WriteAllText(root + "/sub/b.txt", "");
		File.WriteAllText(root + "/a.txt", "");
		List<string> got = new();
		Action<bool, string> answer = (ok, p) => got.Add(ok + p.Replace(root, "~"));
		FileEntry e = Prefab<FileEntry>("m_current", G());
		Set(e, "m_label", e.gameObject.AddComponent<Text>());
		Get<GameObject>(e, "m_current").transform.SetParent(e.transform, true);
		FileDialogueWindow w = Prefab<FileDialogueWindow>("m_title", T(), "m_body", G(false), "m_blocker", G(false), "m_actionText", T(), "m_path", T(),
			"m_file", new GameObject("f", typeof(InputField)).GetComponent<InputField>(), "m_listHolder", R(), "m_prefabEntry", e.gameObject);
		FileEntry[] Entries()
		{
			Host.Frame();
			Transform h = Get<RectTransform>(w, "m_listHolder");
			return Enumerable.Range(0, h.childCount).Select(i => h.GetChild(i).GetComponent<FileEntry>()).ToArray();
		}
		string Desc() => (On(w, "m_body") ? w.Title : "-") + " " + Txt(w, "m_actionText") + " " + Txt(w, "m_path").Replace(root, "~") + ": "
			+ string.Join(",", Entries().Select(f => Txt(f, "m_label") + (On(f, "m_current") ? "*" : "")));
		void Click(string name) => Array.Find(Entries(), f => Txt(f, "m_label") == name).Click();
		Show(LoadFile, root, answer);
		// The listing puts ".." first, then folders, then files.
		Assert.Equal("Load File Load ~: ..,sub,a.txt", Desc());
		w.DoAction();
		// Clicking a folder marks it and turns the action into Open. DoAction then enters it.
		Click("sub");
		Assert.Equal("Load File Open ~: ..,sub*,a.txt", Desc());
		w.DoAction();
		Assert.Equal("Load File Load ~/sub: ..,b.txt", Desc());
		Click("..");
		w.DoAction();
		w.m_file.text = "a.txt";
		// SetCurrent marks the entry whose name matches the typed text.
		w.SetCurrent();
		Assert.Equal("Load File Load ~: ..,sub,a.txt*", Desc());
		Click("a.txt");
		// Loading a marked file answers true with its path and closes the window.
		w.DoAction();
		Assert.Equal("- Load ~: ", Desc());
		Show(SaveFile, root, answer);
		Assert.Equal("Save File Save ~: ..,sub,a.txt*", Desc());
		w.m_file.text = "new.sav";
		w.DoAction();
		// In Save mode the typed name is answered in the current folder even when sub is marked.
		// In Load mode the same steps give no answer and leave sub marked.
		foreach (var type in new[] { SaveFile, LoadFile })
		{
			Show(type, root, answer);
			Click("sub");
			w.m_file.text = "x.sav";
			w.DoAction();
		}
		Assert.Equal("Load File Open ~: ..,sub*,a.txt", Desc());
		// Cancel answers false.
		w.DoCancel();
		Assert.Equal(new[] { "True~/a.txt", "True~/new.sav", "True~/x.sav", "False" }, got);
	}

	static Transform s_cam;

	static PerceptionInputController Controls()
	{
		new GameObject("o", typeof(BoxCollider), typeof(Probe));
		s_cam = new GameObject("cam", typeof(Camera), typeof(PerceptionCameraController), typeof(PerceptionInputController)).transform;
		return s_cam.GetComponent<PerceptionInputController>();
	}

	/// <summary>
	/// Positive x is held and negative is released at |x|. Returns the messages and the camera's
	/// xy, then clears the log.
	/// </summary>
	static string Mouse(params float[] xs)
	{
		foreach (float x in xs)
		{
			Host.SetMouse(new Vector3(Math.Abs(x), 360f));
			Host.SetMouseButton(0, x > 0f);
			Host.Frame();
		}
		string got = string.Join(",", s_got) + " " + (Vector2)s_cam.position;
		s_got.Clear();
		return got;
	}

	[Fact]
	public void InputTapsDragPansCameraOrDraggableObjectGlidesOffObjectsKeysMoveZoomTouchLocks()
	{
		PerceptionInputController input = Controls();
		// A 30 px move stays a Tap.
		Assert.Equal("TS,Tap,TE (0.00, 0.00)", Mouse(640f, 670f, -670f));
		Host.SetAxis("Mouse X", 2f);
		// The drag from 100 to 200 over empty map pans the camera. The released frames after it
		// keep gliding it.
		Assert.Equal(" (-0.42, 0.00)", Mouse(100f, 200f));
		Assert.Equal(" (-1.21, 0.00)", Mouse(-200f, -200f, -200f));
		// A new press stops the glide, so the position stays the same while released.
		string stopped = Mouse(100f);
		Assert.Equal(stopped, Mouse(-100f, -100f));
		s_cam.position = Vector3.zero;
		// A non-draggable object gets CanDrag and the camera pans. TouchEnd comes on release.
		Assert.Equal("TS,Can,TE (-0.42, 0.00)", Mouse(640f, 700f, -700f, -700f));
		s_drag = true;
		// A draggable object takes the drag instead of the camera, and Stop comes after TouchEnd.
		Assert.Equal("TS,Can,Drag,TE,Stop (-0.42, 0.00)", Mouse(640f, 700f, -700f));
		foreach (KeyCode k in new[] { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.A, KeyCode.Z })
		{
			Host.SetKey(k, true);
			Host.Frame();
			Host.SetKey(k, false);
		}
		Host.SetAxis("Mouse ScrollWheel", 1f);
		// With touch off, the press and release send nothing. The offset left is from the arrow
		// keys, 0.14 on each axis.
		input.ToggleTouch(false);
		Assert.Equal(" (-0.56, 0.14)", Mouse(680f, -680f));
		Assert.Equal(4.6f, s_cam.GetComponent<Camera>().orthographicSize, 3);
	}

	[Fact]
	public void InputHoverOnChangeAndCameraRegionShiftsPointerByItsCorner()
	{
		PerceptionInputController input = Controls();
		RectTransform r = R();
		r.position = new Vector3(500f, 100f);
		r.sizeDelta = new Vector2(400f, 200f);
		// The region's corner is 500 - 400 / 2 = 300, so pointer x 940 maps to 640, where the
		// object is.
		input.SetCameraRegion(r);
		input.SetHoverEvents(true);
		// HoverEnd comes once the pointer moves off the object to x = 100.
		Assert.Equal("TS,HS,Tap,TE,HE (0.00, 0.00)", Mouse(940f, -940f, -100f));
		r.transform.SetParent(new GameObject("c", typeof(CanvasScaler)).transform, true);
		// The parent scaler's factor of 2 changes how the region shifts the pointer.
		r.parent.GetComponent<CanvasScaler>().scaleFactor = 2f;
		r.position = new Vector3(400f, 50f);
		input.SetCameraRegion(r);
		Assert.Equal("TS,HS,Tap,TE (0.00, 0.00)", Mouse(1240f, -1240f));
	}
}
