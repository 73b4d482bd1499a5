// Stand-in for Unity's value types, maths, time, screen, input and log: only what the scripts call.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Screen is fixed at 1280 by 720 here, while Unity's reports the device's actual size.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 zero { get { return new Vector3(); } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float yMax { get { return y + height; } }
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Matrix4x4
	{
	}

	public static class Mathf
	{
		public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		/// <summary>
		/// An int from min up to, not including, max.
		/// </summary>
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float realtimeSinceStartup { get { return (float)Host.clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return Host.time - Host.levelStart; } }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum KeyCode
	{
		Escape,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		/// <summary>
		/// True in the one frame after the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return Host.escapeDown; }

		public static Touch[] touches { get { return Host.fingers.ToArray(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
