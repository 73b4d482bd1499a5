// Stand-in for Unity's immediate-mode GUI: nothing is drawn and no layout is computed. Each call
// records what the frame shows (labels, numbered controls, scroll views), and the control that the
// host clicked returns true.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A click here goes by call order, not by position. A control returns true when its number in
	/// the frame equals the host's click, and a disabled control never does; Unity instead
	/// hit-tests the mouse against the control's rect.
	/// </summary>
	public static class GUI
	{
		public static GUISkin skin;
		public static bool enabled = true;
		public static Color color = Color.white;
		public static Matrix4x4 matrix;

		internal static void Show(string text)
		{
			if (!string.IsNullOrEmpty(text)) {
				Host.drawing.Lines.Add(text);
				Host.drawing.Labels.Add(text);
			}
		}

		/// <summary>
		/// Numbers the control and tells whether the host clicked it.
		/// </summary>
		internal static bool Control(string text, GUIStyle style)
		{
			int n = Host.drawing.Controls.Count;
			string styleName = style == null ? string.Empty : style.name;
			Host.drawing.Controls.Add(new Control { Text = text, Style = styleName, Disabled = !enabled });
			Host.drawing.Lines.Add(string.Format("[{0}] {1} '{2}'{3}", n, styleName, text, enabled ? string.Empty : " (disabled)"));
			return enabled && Host.click == n;
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Control(text, style);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Show(text);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill)
		{
			if (image == null) {
				Debug.LogWarning("GUI.DrawTexture: texture is null");
			}
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void EndGroup()
		{
		}
	}

	public static class GUILayout
	{
		static bool Control(string text, GUIStyle style, GUILayoutOption[] options)
		{
			GUILayoutUtility.last = GUILayoutUtility.Size(options);
			return GUI.Control(text, style);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return Control(text, style, options);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return Control(text, GUI.skin.button, options);
		}

		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			return Control(image == null ? string.Empty : image.name, style, options);
		}

		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return Control(content.text, style, options);
		}

		/// <summary>
		/// Returns the flipped value when clicked.
		/// </summary>
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return Control(text, style, options) ? !value : value;
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUILayoutUtility.last = GUILayoutUtility.Size(options);
			GUI.Show(text);
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Label(text, GUI.skin.label, options);
		}

		public static void BeginArea(Rect screenRect)
		{
			GUILayoutUtility.groups.Push(screenRect);
		}

		public static void BeginArea(Rect screenRect, string text, GUIStyle style)
		{
			BeginArea(screenRect);
		}

		public static void EndArea()
		{
			GUILayoutUtility.End();
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			GUILayoutUtility.groups.Push(GUILayoutUtility.Size(options));
		}

		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
		{
			BeginHorizontal(options);
		}

		public static void EndHorizontal()
		{
			GUILayoutUtility.End();
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
			BeginHorizontal(options);
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
			BeginHorizontal(options);
		}

		public static void EndVertical()
		{
			GUILayoutUtility.End();
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			Host.drawing.Scrolls.Add(scrollPosition);
			Host.drawing.Lines.Add(string.Format("scroll view at {0}, {1}", scrollPosition.x, scrollPosition.y));
			BeginHorizontal(options);
			// The position comes back unchanged, so a scroll view never scrolls here, while Unity
			// returns the position as moved by dragging or by the scrollbar.
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			return BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, options);
		}

		public static void EndScrollView()
		{
			GUILayoutUtility.End();
		}

		public static void FlexibleSpace()
		{
		}

		public static void Space(float pixels)
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption { width = width };
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption { height = height };
		}

		public static GUILayoutOption ExpandWidth(bool expand)
		{
			return new GUILayoutOption();
		}
	}

	public class GUILayoutOption
	{
		internal float width;
		internal float height;
	}

	/// <summary>
	/// Rects are sized from the Width and Height options; no positions are computed.
	/// </summary>
	public static class GUILayoutUtility
	{
		internal static Stack<Rect> groups = new Stack<Rect>();
		internal static Rect last;

		internal static Rect Size(GUILayoutOption[] options)
		{
			return new Rect(0, 0, options.Sum(o => o.width), options.Sum(o => o.height));
		}

		internal static void End()
		{
			if (groups.Count > 0) {
				last = groups.Pop();
			}
		}

		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return last = Size(options);
		}

		public static Rect GetAspectRect(float aspect, params GUILayoutOption[] options)
		{
			Rect r = Size(options);
			if (r.height == 0) {
				r.height = r.width / aspect;
			}
			if (r.width == 0) {
				r.width = r.height * aspect;
			}
			return last = r;
		}

		public static Rect GetLastRect()
		{
			// Unity gives the laid-out rect of the last control. Here it is a rect at 0,0 sized
			// from that control's Width and Height options, or, after an End call, the rect of the
			// group it closed.
			return last;
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Does nothing here; Unity's rotates GUI.matrix about the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
		}

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			// Returns the point unchanged, while Unity's adds the offsets of the enclosing groups
			// and applies GUI.matrix.
			return guiPoint;
		}
	}

	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(string text, Texture image)
		{
			this.text = text;
			this.image = image;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle
	{
		public static GUIStyle none = new GUIStyle { name = "none" };

		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public bool wordWrap;
		public bool stretchWidth = true;
		public TextAnchor alignment;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
			padding = other.padding;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			stretchWidth = other.stretchWidth;
			alignment = other.alignment;
		}

		/// <summary>
		/// Looks the name up in the current skin, as Unity does.
		/// </summary>
		public static implicit operator GUIStyle(string styleName)
		{
			return GUI.skin.Find(styleName);
		}

		/// <summary>
		/// A size from the text's length and the font size.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : 12;
			return new Vector2(content.text.Length * size * 0.5f, size * 1.2f);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle textArea = new GUIStyle { name = "textArea" };
		public GUIStyle textField = new GUIStyle { name = "textField" };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalScrollbar" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		/// <summary>
		/// Finds a style by name, ignoring case; an unknown name logs an error and gives an empty style.
		/// </summary>
		internal GUIStyle Find(string styleName)
		{
			GUIStyle found = new[] { window, label, box, button, textArea, textField, verticalScrollbar }.Concat(customStyles)
				.FirstOrDefault(s => string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
			if (found == null) {
				Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "'");
				return new GUIStyle();
			}
			return found;
		}

		/// <summary>
		/// Reads a skin resource: one custom style a line, a name then optional normal= and active=
		/// background textures.
		/// </summary>
		internal static GUISkin Parse(string name, string text)
		{
			GUISkin skin = new GUISkin { name = name };
			List<GUIStyle> styles = new List<GUIStyle>();
			foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)) {
				string[] parts = line.Split(' ');
				GUIStyle style = new GUIStyle { name = parts[0] };
				foreach (string part in parts.Skip(1)) {
					string[] pair = part.Split('=');
					GUIStyleState state = pair[0] == "active" ? style.active : style.normal;
					state.background = Resources.Load(pair[1]) as Texture2D;
				}
				styles.Add(style);
			}
			skin.customStyles = styles.ToArray();
			return skin;
		}
	}

	public class Event
	{
		public static Event current = new Event();
		/// <summary>
		/// Stays Repaint unless set, while Unity's also takes Layout and input event types during
		/// an OnGUI pass.
		/// </summary>
		public EventType type = EventType.Repaint;
	}

	public enum EventType
	{
		Repaint,
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit,
	}

	public enum TextAnchor
	{
		UpperLeft,
		MiddleLeft,
		MiddleCenter,
	}
}
