// Stand-in for the achievements platform (the store's game services). It has no platform to report
// to, so an achievement is written to the log.
using UnityEngine;

public class GameServices : MonoBehaviour
{
	public static void TriggerAchivement(string id)
	{
		DebugTool.Log("Achievement triggered: " + id);
	}
}
