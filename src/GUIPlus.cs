/*
 * Static helpers for immediate-mode GUI: large numbers written with localized scale words, the
 * shared skin with fonts sized from screen height, buttons that play a click sound, outlined
 * labels, screen geometry and one-pixel textures. Scale words come from L, so L.Init must run
 * before the first NumericalToHumanity call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GUIPlus
{
	/// <summary>
	/// Index k holds the localized text for key numeral_(3k) and index 0 is empty; it is filled on
	/// the first call only, so a later locale switch does not refresh it.
	/// </summary>
	private static List<string> sizes;
	private static GUISkin skin;
	
	public static string NumericalToHumanity(double val)
	{
		if (sizes == null)
		{
			sizes = new List<string>();
			sizes.Add(string.Empty);
			for (int i = 1; i < 16; i++)
			{
				sizes.Add(L._("numeral_" + i * 3));
			}
		}
		
		// Values up to 10^6 print as whole numbers; beyond that the exponent picks a group of
		// three digits, e.g. 2.5e9 gives exponent 9.4, thousands 3, digit 2.5 and the output 2.50
		// followed by numeral_9's text. From 1e48 up, thousands passes 15 and scientific form is
		// used, e.g. 1e50 gives 100.00 * 10^48.
		double exponent = Math.Log10(val);
		if (exponent <= 6.0)
		{
			return string.Format("{0:0}", val);
		}
		
		int thousands = (int)(exponent / 3.0);
		double digit = val / Math.Pow(1000.0, thousands);
		if (thousands > 15)
        {
            return string.Format("{0:0.00} * 10^{1}", digit, thousands * 3);
        }
		return string.Format("{0:0.00} {1}", digit, sizes[thousands]);
	}

	#region GUI Shortcuts

	/// <summary>
	/// Set main skin and config all styles
	/// </summary>
	public static void ConfigSkin()
	{
		if (skin == null)
			skin = Resources.Load("Skin/mainSkin") as GUISkin;
		GUI.skin = skin;
		CheckFontSize();
	}

	public static void CheckFontSize()
	{
		// At 1080 pixels high the size is 36, so H2 styles get 38, H1 42 and H5 25; H2 is tested
		// first, so a name containing both H2 and H1 gets the H2 size.
		int size = Screen.height / 30;
		GUI.skin.window.fontSize = size;
		GUI.skin.label.fontSize = size;
		GUI.skin.box.fontSize = size;
		GUI.skin.button.fontSize = size;
		GUI.skin.textArea.fontSize = size;
		GUI.skin.textField.fontSize = size;

		foreach (GUIStyle style in GUI.skin.customStyles)
		{
			if (style.name.Contains("H2"))
				style.fontSize = size+2;
			else if (style.name.Contains("H1"))
				style.fontSize = size+6;
			else if (style.name.Contains("H5"))
				style.fontSize = (int)(size*0.7F);
			else
				style.fontSize = size;
		}
	}

	public static bool Button(string text, GUIStyle style, params GUILayoutOption[] opts)
	{
		bool res = GUILayout.Button(text, style, opts);
		if (res) SoundManager.Instance.Play("click");
		return res;
	}

	public static bool Button(string text, params GUILayoutOption[] opts)
	{
		return Button(text, GUI.skin.button, opts);
	}

	public static bool Button(string text, string style, params GUILayoutOption[] opts)
	{
		return Button(text, new GUIStyle(style), opts);
	}


	public static void Label(string text, params GUILayoutOption[] opts)
	{
		Label(text, GUI.skin.label, opts);
	}

	public static void Label(string text, GUIStyle style, params GUILayoutOption[] opts)
	{
        Rect label = GUILayoutUtility.GetRect(new GUIContent(text), style, opts);
        // draw the text itself
        GUI.Label(label, text, style);
	}

	public static void GUILabel(Rect pos, string text, GUIStyle style)
	{
        // The outline comes from four copies in the inverted text colour, offset one pixel
        // diagonally and drawn first, with the real text drawn last on top.
        GUIStyle guistyle = new GUIStyle(style);
        Color color = style.normal.textColor;
        guistyle.normal.textColor = new Color(1 - color.r, 1 - color.g, 1 - color.b, 1);

        float offset = 1;
        GUI.Label(new Rect(pos.x - offset, pos.y - offset, pos.width, pos.height), text, guistyle);
        GUI.Label(new Rect(pos.x - offset, pos.y + offset, pos.width, pos.height), text, guistyle);
        GUI.Label(new Rect(pos.x + offset, pos.y - offset, pos.width, pos.height), text, guistyle);
        GUI.Label(new Rect(pos.x + offset, pos.y + offset, pos.width, pos.height), text, guistyle);
        GUI.Label(pos, text, style);
	}

    public static Vector2 ScreenCenter
    {
        get { return new Vector2(Screen.width / 2, Screen.height / 2); }
    }

    public static Rect ScreenRect
    {
        get { return new Rect(0,0,Screen.width,Screen.height); }
    }


	/// <summary>
	/// Return Texture2D filled by only one color
	/// </summary>
	public static Texture2D GetFilledTexture(Color color)
	{
		Texture2D res = new Texture2D(1, 1);
		res.SetPixel(0, 0, color);
		res.Apply();
		return res;
	}
	#endregion
}
