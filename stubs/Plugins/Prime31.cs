// Stand-in for the Prime31 plug-ins' utilities: logObject writes the object to the log as JSON.
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(JsonConvert.SerializeObject(obj, Formatting.Indented));
		}
	}
}
