/*
 * Shows a scrollable list built from the entries of an XML promo list, and goes back to MainMenu
 * on Escape or the close button. Start launches DownloadXML, which waits for the list at
 * PromoBanner.XmlPath and has ReadXML and ReadGame fill games. It then starts one DownloadImage
 * coroutine for each entry. OnGUI redraws games every frame, so the rows appear as soon as parsing
 * ends and the images fill in as they arrive; until then the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The studio's other games, read from the promo list; a tap on a row opens the game's store link.
/// </summary>
public class GameBrowser : MonoBehaviour 
{
	/// <summary>
	/// ReadGame skips the entry whose id attribute equals this value.
	/// </summary>
	static int selfId = 3;

	List<GameInfoClass> games = new List<GameInfoClass>();
	Vector2 scroll;

	void Start()
	{
		StartCoroutine (DownloadXML ());
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.LoadLevel ("MainMenu");
		}
	}

	System.Collections.IEnumerator DownloadXML()
	{
		using ( WWW loader = new WWW(PromoBanner.XmlPath))
		{
			while ( !loader.isDone )
			{
				yield return null;
			}
			// When the download fails, nothing is parsed and no image download starts, so the list
			// stays empty.
			if ( loader.error != null )
			{
				Debug.LogError ("WWW download had an error:" + loader.error);
				yield break;
			}
			ReadXML ( loader.text );
		}
		foreach (GameInfoClass game in games)
		{
			StartCoroutine (DownloadImage (game));
		}
	}

	System.Collections.IEnumerator DownloadImage(GameInfoClass game)
	{
		using ( var imgLoad = new WWW(game.ImgUrl))
		{
			while ( !imgLoad.isDone )
			{
				game.ImgProgress = imgLoad.progress;
				yield return null;
			}
			if ( imgLoad.error != null )
			{
				Debug.LogError ("WWW download img had an error:" + imgLoad.error);
			}
			else
			{
				game.Image = imgLoad.texture;
			}
		}
	}

	void ReadXML(string text)
	{
		XmlDocument doc = new XmlDocument();
		// No external DTDs or entities are fetched while the text loads.
		doc.XmlResolver = null;
		doc.LoadXml(text);
		foreach (XmlNode node in doc["root"]["games"].ChildNodes)
		{
			try
			{
				// Each entry is read on its own, so an entry with a missing attribute or node, or
				// with an id that is not a number, is logged and skipped while the rest still
				// load.
				ReadGame ( node );
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning ("Error in ReadXML: " + ex.Message);
			}
		}
	}

	/// <summary>
	/// Links come from the android and iphoneplayer nodes, the image from this platform's node.
	/// </summary>
	void ReadGame(XmlNode gameNode)
	{
		int gameId = int.Parse (gameNode.Attributes ["id"].Value);
		if (gameId == selfId)
		{
			return;
		}
		XmlNode android = gameNode ["android"];
		XmlNode ios = gameNode ["iphoneplayer"];
		// The node is named after the lowercased platform: Android gives android and IPhonePlayer
		// gives iphoneplayer. Without such a node, platform is null and reading img_portrait
		// throws, which drops the entry.
		XmlNode platform = gameNode [Application.platform.ToString ().ToLower ()];
		games.Add (new GameInfoClass (gameNode.Attributes ["name"].Value, gameId, platform ["img_portrait"].InnerText,
			android != null ? android ["url"].InnerText : string.Empty,
			ios != null ? ios ["url"].InnerText : string.Empty, string.Empty));
	}

	void OnGUI()
	{
		GUIPlus.ConfigSkin();
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Resources.Load("Textures/MainMenuBg") as Texture2D, ScaleMode.ScaleAndCrop);

		// A tenth of the shorter screen side, for example 72 on a 1280 by 720 screen.
		float btnSize = Mathf.Min (Screen.width * 0.1f, Screen.height * 0.1f);
		GUILayout.BeginArea (new Rect (btnSize * 0.5f, btnSize * 0.5f, Screen.width - btnSize * 2.5f, Screen.height - btnSize));
		scroll = GUILayout.BeginScrollView (scroll, false, true);
		foreach (GameInfoClass game in games)
		{
			game.Draw ();
			// A button over the row, so a tap anywhere on it opens the store.
			if (GUI.Button (GUILayoutUtility.GetLastRect (), string.Empty, GUIStyle.none))
			{
				Application.OpenURL (game.ActualLink);
			}
		}
		GUILayout.EndScrollView ();
		GUILayout.EndArea ();

		GUIStyle btnStyle = new GUIStyle();
		btnStyle.normal.background = Resources.Load ("GameBrowser/textutes/button_close_n") as Texture2D;
		btnStyle.active.background = Resources.Load ("GameBrowser/textutes/button_close_a") as Texture2D;
		if (GUI.Button (new Rect (Screen.width - btnSize * 1.5f, btnSize * 0.5f, btnSize, btnSize), string.Empty, btnStyle))
		{
			Application.LoadLevel ("MainMenu");
		}
	}
}
