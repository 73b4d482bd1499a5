// Stand-in for the Unity player loop: the side that the example and the tests drive. It loads
// scenes, runs frames, sends the messages, and takes clicks, keys and touches. It draws nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		static Dictionary<string, Type[]> scenes;
		internal static List<GameObject> objects;
		internal static List<MonoBehaviour> starting;
		internal static List<Action> nextFrame;
		static string pendingScene;
		internal static int frame;
		internal static float time;
		internal static float levelStart;
		internal static Stopwatch clock;
		internal static int click;
		static bool escapePending;
		internal static bool escapeDown;
		internal static List<Touch> fingers;
		internal static Frame drawing;

		/// <summary>
		/// What the last frame showed.
		/// </summary>
		public static Frame Shown;
		public static bool Stopped;

		/// <summary>
		/// Starts a player with an empty world and the given data folder.
		/// </summary>
		public static void Start(string dataPath)
		{
			scenes = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
			objects = new List<GameObject>();
			starting = new List<MonoBehaviour>();
			nextFrame = new List<Action>();
			fingers = new List<Touch>();
			Resources.cache = new Dictionary<string, Object>();
			GUI.skin = new GUISkin();
			Application.persistentDataPath = dataPath;
			PlayerPrefs.values = null;
			clock = Stopwatch.StartNew();
			Shown = drawing = new Frame();
			click = -1;
			pendingScene = null;
			Stopped = false;
		}

		/// <summary>
		/// Registers a scene: one object for each component, created in this order.
		/// </summary>
		public static void Scene(string name, params Type[] components)
		{
			scenes[name] = components;
		}

		internal static void Load(string name)
		{
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingScene = name;
		}

		/// <summary>
		/// Runs one frame of the given length.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			if (Stopped) {
				return;
			}
			frame++;
			time += deltaTime;
			Time.deltaTime = deltaTime;
			escapeDown = escapePending;
			escapePending = false;
			List<Action> due = nextFrame;
			nextFrame = new List<Action>();
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				objects.Where(o => !o.kept).ToList().ForEach(Destroy);
				levelStart = time;
				foreach (Type type in scenes[name]) {
					new GameObject(type.Name).AddComponent(type);
				}
			}
			while (starting.Count > 0) {
				MonoBehaviour b = starting[0];
				starting.RemoveAt(0);
				if (b) {
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in Behaviours()) {
				Send(b, "Update");
			}
			foreach (MonoBehaviour b in Behaviours()) {
				foreach (Coroutine c in b.routines.ToList()) {
					if (b && c.frame < frame && c.resumeAt <= time) {
						b.Step(c);
					}
				}
			}
			drawing = new Frame();
			GUI.enabled = true;
			GUI.color = Color.white;
			GUILayoutUtility.groups.Clear();
			foreach (MonoBehaviour b in Behaviours()) {
				Send(b, "OnGUI");
			}
			Shown = drawing;
			due.ForEach(a => a());
			click = -1;
			escapeDown = false;
			for (int i = 0; i < fingers.Count; i++) {
				fingers[i] = new Touch { fingerId = fingers[i].fingerId, position = fingers[i].position };
			}
		}

		/// <summary>
		/// Runs frames of the given length until the given time has passed.
		/// </summary>
		public static void Run(float seconds, float deltaTime = 1f / 30)
		{
			for (float t = 0; t < seconds && !Stopped; t += deltaTime) {
				Frame(deltaTime);
			}
		}

		/// <summary>
		/// Clicks control N of the last frame: its call returns true in the next frame.
		/// </summary>
		public static void Click(int control)
		{
			click = control;
		}

		public static void Escape()
		{
			escapePending = true;
		}

		/// <summary>
		/// Puts one finger down at a screen point, or moves it there.
		/// </summary>
		public static void Touch(float x, float y)
		{
			Vector2 to = new Vector2(x, y);
			if (fingers.Count == 0) {
				fingers.Add(new Touch { position = to });
			} else {
				fingers[0] = new Touch { position = to, deltaPosition = fingers[0].deltaPosition + to - fingers[0].position };
			}
		}

		public static void Release()
		{
			fingers.Clear();
		}

		public static void Pause()
		{
			foreach (bool paused in new[] { true, false }) {
				foreach (MonoBehaviour b in Behaviours()) {
					Send(b, "OnApplicationPause", paused);
				}
			}
		}

		/// <summary>
		/// Destroys every object and stops the player.
		/// </summary>
		public static void Quit()
		{
			if (Stopped) {
				return;
			}
			objects.ToList().ForEach(Destroy);
			PlayerPrefs.Save();
			Stopped = true;
		}

		static void Destroy(GameObject go)
		{
			foreach (Component c in go.components) {
				if (c is MonoBehaviour) {
					Send(c, "OnDestroy");
					((MonoBehaviour)c).routines.Clear();
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		static List<MonoBehaviour> Behaviours()
		{
			return objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b && !starting.Contains(b)).ToList();
		}

		/// <summary>
		/// Calls a message method, private or public, when the component has one; an exception is logged
		/// and the frame goes on, as in Unity.
		/// </summary>
		internal static void Send(Component c, string message, params object[] args)
		{
			MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || !c) {
				return;
			}
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}
	}

	/// <summary>
	/// What one frame showed: its lines in call order, and its controls by number.
	/// </summary>
	public class Frame
	{
		public List<string> Lines = new List<string>();
		public List<string> Labels = new List<string>();
		public List<Control> Controls = new List<Control>();
		public List<Vector2> Scrolls = new List<Vector2>();

		/// <summary>
		/// The number of the first control whose text or style is the given one, or -1.
		/// </summary>
		public int Find(string textOrStyle)
		{
			return Controls.FindIndex(c => c.Text == textOrStyle || string.Equals(c.Style, textOrStyle, StringComparison.OrdinalIgnoreCase));
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Lines.ForEach(l => sb.AppendLine(l));
			return sb.ToString();
		}
	}

	public class Control
	{
		public string Text;
		public string Style;
		public bool Disabled;
	}
}
