// Stand-in for Unity's resources and assets: Resources reads the folder Resources/ beside the
// program; textures know their size, sounds their name. Nothing is decoded or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Assets are cached by file path, and UnloadUnusedAssets below releases nothing, so every
	/// loaded asset stays in memory; Unity instead frees assets that are no longer referenced.
	/// </summary>
	public static class Resources
	{
		internal static Dictionary<string, Object> cache;

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// The asset at the path, whatever its file ending, or null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) {
				return null;
			}
			return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal)
				.Select(Read).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) {
				return new Object[0];
			}
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(Read).Where(systemTypeInstance.IsInstanceOfType).ToArray();
		}

		public static void UnloadUnusedAssets()
		{
		}

		static Object Read(string file)
		{
			Object asset;
			if (cache.TryGetValue(file, out asset)) {
				return asset;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			// Other file endings, such as .jpg or .mp3, read as null here, while Unity imports
			// them as textures and audio clips.
			switch (Path.GetExtension(file)) {
				case ".png":
					asset = Texture2D.FromPng(name, File.ReadAllBytes(file));
					break;
				case ".xml":
				case ".txt":
					asset = new TextAsset { name = name, text = File.ReadAllText(file) };
					break;
				case ".wav":
					asset = new AudioClip { name = name };
					break;
				case ".guiskin":
					asset = GUISkin.Parse(name, File.ReadAllText(file));
					break;
			}
			return cache[file] = asset;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>
		/// A texture sized from a PNG header; other data gives an empty texture.
		/// </summary>
		internal static Texture2D FromPng(string name, byte[] data)
		{
			bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			Func<int, int> at = i => !png ? 0 : data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			return new Texture2D(at(16), at(20)) { name = name };
		}

		public void SetPixel(int x, int y, Color color)
		{
			pixels[y * width + x] = color;
		}

		public void Apply()
		{
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public float volume = 1;

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null) {
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
				return;
			}
			Console.WriteLine("sound: " + clip.name);
		}
	}
}
