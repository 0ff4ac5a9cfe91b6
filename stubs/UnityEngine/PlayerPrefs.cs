// Part of the stand-in for the Unity engine: PlayerPrefs kept in memory and saved to one JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Strings and ints by key, loaded lazily from PlayerPrefs.json in the persistent data path.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_prefs;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Dictionary<string, object> Prefs => s_prefs ??= Load();

		private static Dictionary<string, object> Load()
		{
			var prefs = new Dictionary<string, object>();
			if (File.Exists(FilePath))
			{
				foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
				{
					prefs[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
				}
			}
			return prefs;
		}

		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
		public static void SetString(string key, string value) => Prefs[key] = value;
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, s_options));

		private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	}
}
