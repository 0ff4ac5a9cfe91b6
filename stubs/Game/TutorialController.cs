// Stand-in for the game's tutorial, which these scripts only ask about. No tutorial runs here, so
// every object can be touched and the map is never locked.
using UnityEngine;

namespace Tutorial
{
	public class TutorialController : MonoBehaviour
	{
		public static bool CanTouch(GameObject obj)
		{
			return true;
		}

		public static bool MapInputLocked()
		{
			return false;
		}
	}
}
