// Part of the stand-in for the Unity engine: the few UI components the game touches (no rendering).
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}
}
