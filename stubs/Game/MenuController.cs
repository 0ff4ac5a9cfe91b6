// Stand-in for the game's menus, which these scripts only ask about. No menu is ever open here, so
// none shows and none locks the map's input.
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public static bool IsShowing()
	{
		return false;
	}

	public static bool ShouldLockInput()
	{
		return false;
	}
}
