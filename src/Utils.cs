using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public static class Utils
{
	public static float realtimeSinceStartup
	{
		get { return Time.realtimeSinceStartup; }
	}

	/// <summary>
	/// The translation of a term in the current language; a term with no translation is shown as
	/// itself.
	/// </summary>
	public static string Localize(string term)
	{
		string text = LocalizationManager.GetTranslation(term);
		return string.IsNullOrEmpty(text) ? term : text;
	}

	/// <summary>
	/// Localizes the term, then fills its {0}-style places with the arguments.
	/// </summary>
	public static string Localize(string term, string[] args)
	{
		return string.Format(Localize(term), args);
	}

	/// <summary>
	/// The first camera that renders the layer and not the other one.
	/// </summary>
	public static Camera GetCameraForLayer(string layer, string notLayer)
	{
		int mask = LayerMask.GetMask(layer);
		int notMask = LayerMask.GetMask(notLayer);
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; ++i)
		{
			if ((cameras[i].cullingMask & mask) != 0 && (cameras[i].cullingMask & notMask) == 0)
			{
				return cameras[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The CanvasScaler of the canvas the object sits in, found on it or its parents.
	/// </summary>
	public static CanvasScaler GetCanvasScalerForObject(GameObject obj)
	{
		for (Transform t = obj.transform; t != null; t = t.parent)
		{
			CanvasScaler scaler = t.GetComponent<CanvasScaler>();
			if (scaler != null)
			{
				return scaler;
			}
		}
		return null;
	}

	/// <summary>
	/// How many output pixels one canvas unit covers; 1 without a scaler.
	/// </summary>
	public static float GetOutputScale(CanvasScaler scaler)
	{
		return scaler != null ? scaler.scaleFactor : 1f;
	}
}
