using UnityEngine;

/// <summary>
/// Moves the map camera: pans with the pointer, glides on after a release, translates with the
/// keys and zooms within limits. Screen deltas are in pixels.
/// </summary>
public class CameraController : MonoBehaviour
{
	public static CameraController instance;

	[SerializeField]
	private float m_minSize = 2f;
	[SerializeField]
	private float m_maxSize = 20f;
	[SerializeField]
	private float m_zoomStep = 0.05f;
	[SerializeField]
	private float m_glideDecay = 0.9f;

	private Camera m_camera;
	private Vector2 m_glide;

	public static bool Exists()
	{
		return instance != null;
	}

	private void Awake()
	{
		instance = this;
		m_camera = GetComponent<Camera>();
	}

	private float WorldPerPixel
	{
		get { return 2f * m_camera.orthographicSize / Screen.height; }
	}

	public void StopGlide()
	{
		m_glide = Vector2.zero;
	}

	/// <summary>
	/// Drags the map with the pointer, so the camera moves the other way. A delta that is not in
	/// screen pixels is in world units.
	/// </summary>
	public void WorldMove(Vector2 delta, bool screenSpace)
	{
		Vector3 move = screenSpace ? delta * WorldPerPixel : delta;
		transform.position = transform.position - move;
	}

	/// <summary>
	/// Keeps the map moving by the release delta, slowing down every frame.
	/// </summary>
	public void WorldSlide(Vector2 delta)
	{
		m_glide = delta;
	}

	public void WorldTranslate(float x, float y)
	{
		transform.position = transform.position + new Vector3(x, y) * WorldPerPixel;
	}

	public void CameraScale(int amount)
	{
		m_camera.orthographicSize = Mathf.Clamp(m_camera.orthographicSize + amount * m_zoomStep, m_minSize, m_maxSize);
	}

	private void Update()
	{
		if (m_glide.sqrMagnitude < 0.01f)
		{
			m_glide = Vector2.zero;
			return;
		}
		WorldMove(m_glide, true);
		m_glide = m_glide * m_glideDecay;
	}
}
