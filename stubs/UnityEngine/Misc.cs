// Part of the stand-in for the Unity engine: logging, application, device info, resources, WWW and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum LogType
	{
		Error, Assert, Warning, Log, Exception
	}

	/// <summary>Writes one console line per message and raises Application.logMessageReceived.</summary>
	public static class Debug
	{
		public static void Log(object message) => Write(message, LogType.Log, "");
		public static void LogWarning(object message) => Write(message, LogType.Warning, "Warning: ");
		public static void LogError(object message) => Write(message, LogType.Error, "Error: ");

		private static void Write(object message, LogType type, string prefix)
		{
			string text = message?.ToString() ?? "Null";
			Console.WriteLine(prefix + text);
			Application.Raise(text, type);
		}
	}

	public static class Application
	{
		internal static string s_dataPath;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>LocalApplicationData/VillageSim unless the host points elsewhere; created on demand.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = s_dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VillageSim");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		internal static void Raise(string condition, LogType type) => logMessageReceived?.Invoke(condition, "", type);
	}

	public static class SystemInfo
	{
		/// <summary>A hex hash of machine and user name: stable for this machine and user.</summary>
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	public static class Resources
	{
		/// <summary>Only text assets: Resources/&lt;path&gt; with any extension, beside the program; null when missing.</summary>
		public static T Load<T>(string path) where T : Object
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			string file = !Directory.Exists(dir) ? null : Directory.GetFiles(dir, Path.GetFileName(full) + ".*")
				.Where(f => !f.EndsWith(".meta", StringComparison.Ordinal)).Order(StringComparer.Ordinal).FirstOrDefault();
			return file is null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) } as T;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	/// <summary>Serves file:// URLs at once and http://localhost or 127.0.0.1 in the background; nothing else.</summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_client = new HttpClient();
		private volatile bool m_isDone;
		private string m_error;
		private string m_text = "";

		public WWW(string url)
		{
			Uri.TryCreate(url, UriKind.Absolute, out Uri uri);
			bool isFile = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
			if (uri is { Scheme: "http", Host: "localhost" or "127.0.0.1" })
			{
				Task.Run(() => Fetch(uri));
				return;
			}
			if (isFile && File.Exists(uri.LocalPath))
			{
				m_text = File.ReadAllText(uri.LocalPath);
			}
			else
			{
				m_error = isFile ? "File not found: " + uri.LocalPath : "The stand-in for the Unity engine serves only file:// and localhost URLs: " + url;
			}
			m_isDone = true;
		}

		public bool isDone => m_isDone;
		public string error => m_error;
		public string text => m_text;

		/// <summary>Nothing native is held here: the text is a managed string.</summary>
		public void Dispose()
		{
		}

		private async Task Fetch(Uri uri)
		{
			try
			{
				using HttpResponseMessage response = await s_client.GetAsync(uri);
				m_text = await response.Content.ReadAsStringAsync();
				m_error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			m_isDone = true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static string s_pending;

		/// <summary>Loads at the end of the current frame (of the next one outside a frame).</summary>
		public static void LoadScene(string sceneName)
		{
			if (s_scenes.ContainsKey(sceneName))
			{
				s_pending = sceneName;
			}
			else
			{
				Debug.LogError("Scene '" + sceneName + "' is not registered with the host.");
			}
		}

		/// <summary>Destroys every object not kept with DontDestroyOnLoad, then runs the scene's builder.</summary>
		internal static void LoadPending()
		{
			string sceneName = s_pending;
			s_pending = null;
			if (sceneName is not null)
			{
				Runtime.DestroyAll(true);
				s_scenes[sceneName]();
			}
		}
	}
}
