// Stand-in for Unity's application, PlayerPrefs and WWW: scene loads go to the host, PlayerPrefs
// keeps its keys in a file in the data folder, WWW reads an address in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor,
		IPhonePlayer,
		Android,
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork,
	}

	public static class Application
	{
		public static string persistentDataPath;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>
		/// The scene is loaded at the start of the next frame.
		/// </summary>
		public static void LoadLevel(string name)
		{
			Host.Load(name);
		}

		public static void LoadLevelAsync(string name)
		{
			Host.Load(name);
		}

		public static void Quit()
		{
			Host.Quit();
		}

		/// <summary>
		/// There is no browser here: the address is printed.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get {
				if (values == null) {
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	/// <summary>
	/// Reads an http(s) or file address, or a plain path, in the background.
	/// </summary>
	public class WWW : IDisposable
	{
		string url;
		Task<byte[]> load;

		public WWW(string url)
		{
			this.url = url;
			load = Task.Run(() => Read(url));
		}

		static byte[] Read(string url)
		{
			if (url.StartsWith("http://") || url.StartsWith("https://")) {
				using (HttpClient client = new HttpClient()) {
					return client.GetByteArrayAsync(url).Result;
				}
			}
			return File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
		}

		public bool isDone { get { return load.IsCompleted; } }

		public float progress { get { return isDone ? 1 : 0; } }

		public string error { get { return load.IsFaulted ? load.Exception.GetBaseException().Message : null; } }

		public string text { get { return new StreamReader(new MemoryStream(load.Result)).ReadToEnd(); } }

		public Texture2D texture { get { return Texture2D.FromPng(Path.GetFileNameWithoutExtension(url), load.Result); } }

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}
