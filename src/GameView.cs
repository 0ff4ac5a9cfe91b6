using UnityEngine;

/// <summary>
/// A part of a screen that comes and goes with it.
/// </summary>
public class GameView : MonoBehaviour
{
	public void Activate(GameScreen screen)
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
