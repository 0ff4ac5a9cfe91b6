/*
 * Runs a scene change as a coroutine on one lazily created object that outlives scene loads. It
 * marks itself active from the load call until onCovered returns.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Covers the screen while a scene loads: onCovered runs once the scene has loaded, then
/// onFinished.
/// </summary>
public class SceneLoadControl : MonoBehaviour
{
	private static SceneLoadControl s_instance = null;
	private static bool s_active = false;

	public static bool IsActive()
	{
		return s_active;
	}

	public static void DoTransition(string scene, Action onCovered, Action onFinished)
	{
		if (s_instance == null)
		{
			GameObject obj = new GameObject("SceneLoadControl", typeof(SceneLoadControl));
			DontDestroyOnLoad(obj);
			s_instance = obj.GetComponent<SceneLoadControl>();
		}
		s_instance.StartCoroutine(s_instance.Transition(scene, onCovered, onFinished));
	}

	private IEnumerator Transition(string scene, Action onCovered, Action onFinished)
	{
		s_active = true;
		SceneManager.LoadScene(scene);
		// LoadScene finishes on the next frame, so waiting one frame lets onCovered see the new
		// scene.
		yield return null;
		onCovered();
		s_active = false;
		onFinished();
	}
}
