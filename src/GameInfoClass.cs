/*
 * Holds one listed game's data and draws it as a single IMGUI row. The row contains a square
 * thumbnail, or a download percentage while Image is null, then the name and a cart-styled label.
 * After each repaint it stores the row's screen-space top and bottom in TopY and BottomY, so code
 * outside the layout pass can read them. ActualLink picks the store link for the running platform.
 */
using UnityEngine;

public class GameInfoClass 
{
	public int Id;
	public string Name;
	public string Description;
	public Texture2D Image;
	public string ImgUrl;
	public float ImgProgress;
	string linkAndroid;
	string linkIos;

	public float TopY;
	public float BottomY;

	public GameInfoClass ( string name, int id, string img, string link_android, string link_ios, string description )
	{
		Id = id;
		Description = description;
		ImgUrl = img;
		linkAndroid = link_android;
		linkIos = link_ios;
		Name = name;
	}

	/// <summary>
	/// Returns an empty string on every platform other than Android and iPhone, including the
	/// editor.
	/// </summary>
	public string ActualLink
	{
		get
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				return linkAndroid;
			}
			else
			{
				if ( Application.platform == RuntimePlatform.IPhonePlayer )
				{
					return linkIos;
				}
				else
				{
					return string.Empty;
				}
			}
		}
	}
	
	public void Draw()
	{
		GUILayout.BeginHorizontal (GUI.skin.window);
		// Example: on a 1920x1080 screen the thumbnail box is 216 pixels square.
		float maxSize = Mathf.Min(Screen.width, Screen.height) * 0.2f;

		if (Image != null) 
		{
			GUI.DrawTexture ( GUILayoutUtility.GetAspectRect ((float)Image.width / (float)Image.height, GUILayout.Height (maxSize), GUILayout.Width (maxSize)), Image, ScaleMode.ScaleToFit);
		} 
		else
		{
			// Example: an ImgProgress of 0.456 is shown as "45.6%".
			string progress = string.Format ("{0}%", (ImgProgress * 100).ToString("0.#"));
			GUILayout.Label (progress, GUILayout.Height (maxSize), GUILayout.Width (maxSize));
		}
		GUILayout.Space (maxSize * 0.1f);
		GUILayout.Label (Name, "nameLabel.H2", GUILayout.Height (maxSize));
		GUILayout.FlexibleSpace ();
		GUILayout.BeginVertical (GUILayout.Height(maxSize));
		GUILayout.Label(string.Empty, "cartButton", GUILayout.Height(maxSize), GUILayout.Width(maxSize));
		GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();
		// GetLastRect gives the real rect only during Repaint, so positions are read then. At this
		// point the last rect is the horizontal row group that was just closed.
		if (Event.current.type == EventType.Repaint) 
		{
			Rect btnRect = GUILayoutUtility.GetLastRect();
			TopY = GUIUtility.GUIToScreenPoint(new Vector2 (0, btnRect.y)).y;
			BottomY = GUIUtility.GUIToScreenPoint(new Vector2 (0, btnRect.yMax)).y;
		}
	}
}
