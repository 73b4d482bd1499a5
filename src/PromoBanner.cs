/*
 * Downloads an XML list of promoted games and picks an entry for the current platform whose show
 * hash the player has not yet dismissed. It then downloads that entry's landscape and portrait
 * images and shows the entry as a full-screen overlay. Start launches DownloadXML, which calls
 * ReadXML, ReadGame and ReadPlatform in turn. ReadPlatform stores its choice in the static info,
 * and the static Draw renders it from an OnGUI pass, returning true while the overlay is visible.
 * Tapping close or the image saves the entry's hash under a per-game key, so the same promotion is
 * not shown again.
 */
using UnityEngine;
using System.Xml;

public class PromoBanner : MonoBehaviour 
{
	public static string XmlPath = "https://www.promo-host.example/promo_banner/promo.xml";
	public static bool IsHaveBanner;
	public static bool IsLoading;
	/// <summary>
	/// This game's id in the promo list. Entries with this id are skipped, and show_rules are
	/// matched against it.
	/// </summary>
	static int selfId = 3;

	/// <summary>
	/// Tracks download progress during the list request. It is set to 1.1 once the list download is
	/// finished.
	/// </summary>
	float progress;
	static bool showPromo;
	static PromoInfo info;

	public static bool Draw()
	{
		// showPromo is set only after both images have loaded, so info and both textures are
		// present here.
		if (showPromo) 
		{
			if ( Screen.width > Screen.height )
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), info.ImageLanscape, ScaleMode.ScaleAndCrop);
			}
			else
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), info.ImagePortrait, ScaleMode.ScaleAndCrop);
			}
			GUIStyle btnStyle = new GUIStyle();
			btnStyle.alignment = TextAnchor.MiddleCenter;
			btnStyle.normal.background = Resources.Load ("GameBrowser/textutes/button_close_n") as Texture2D;
			btnStyle.active.background = Resources.Load ("GameBrowser/textutes/button_close_a") as Texture2D;
			// Example: on a 1280x720 screen the close button is 72 pixels square, placed 108
			// pixels from the right edge and 36 pixels from the top.
			float btnSize = Mathf.Min (Screen.width * 0.1f, Screen.height * 0.1f);
			if ( GUI.Button (new Rect (Screen.width - btnSize * 1.5f, btnSize * 0.5f, btnSize, btnSize), string.Empty, btnStyle))
			{
				info.CloseAction.Invoke ();
				showPromo = false;
			}
			// This button covers everything below the top tenth of the screen. The close button is
			// drawn first, so it receives the tap wherever the two overlap.
			if (GUI.Button (new Rect(0, Screen.height * 0.1f, Screen.width, Screen.height * 0.9f), string.Empty, GUIStyle.none))
			{
				info.UseAction.Invoke ();
				showPromo = false;
			}
			return true;
		}
		return false;
	}

	void Start()
	{
		// No request is made when the banner is turned off in Settings or the device has no
		// network.
		if ( !Settings.Instance.HideBanner )
		{
			if ( Application.internetReachability != NetworkReachability.NotReachable )
			{
				StartCoroutine (DownloadXML ());
			}
		}
	}

	System.Collections.IEnumerator DownloadXML()
	{
		using ( WWW loader = new WWW(XmlPath))
		{
			IsLoading = true;
			while ( !loader.isDone )
			{
				progress = loader.progress;
				yield return null;
			}
			progress = 1.1f;

			if ( loader.error != null )
			{
				IsLoading = false;
				Debug.LogError ("WWW download had an error:" + loader.error);
			}
			else
			{
				// A list that does not parse ends the loading like a failed download.
				try
				{
					ReadXML ( loader.text );
				}
				catch (System.Exception ex)
				{
					Debug.LogError ("Error in ReadXML: " + ex.Message);
				}

				// If either image fails, ready becomes false. Both downloads still run, and each
				// failure invokes CloseAction, which also stores the hash.
				bool ready = true;
				// info stays null when no entry qualified or parsing stopped before one was
				// chosen, and in that case nothing is shown.
				if ( info != null )
				{
					using ( var imgLoad = new WWW(info.ImageUrlLanscape))
					{
						while ( !imgLoad.isDone )
						{
							yield return null;
						}
						if ( imgLoad.error != null )
						{
							ready = false;
							info.CloseAction.Invoke ();
							Debug.LogError ("WWW download img had an error:" + imgLoad.error);
						}
						else
						{
							info.ImageLanscape = imgLoad.texture;
						}
					}

					using ( var imgLoad = new WWW(info.ImageUrlPortrait))
					{
						while ( !imgLoad.isDone )
						{
							yield return null;
						}
						if ( imgLoad.error != null )
						{
							ready = false;
							info.CloseAction.Invoke ();
							Debug.LogError ("WWW download img had an error:" + imgLoad.error);
						}
						else
						{
							info.ImagePortrait = imgLoad.texture;
						}
					}
					if (ready) 
					{
						showPromo = true;
						IsHaveBanner = true;
					}
				}
			}
			IsLoading = false;
		}
	}

	void ReadXML(string text)
	{
		XmlDocument doc = new XmlDocument();
		// A null resolver stops LoadXml from fetching external DTDs or entities.
		doc.XmlResolver = null;
		doc.LoadXml(text);
		Debug.Log ("promo games count " + doc["root"]["games"].ChildNodes.Count);
		// Each game is parsed on its own, so a malformed entry is logged and skipped. When several
		// entries qualify, the last one read wins, because ReadPlatform overwrites info.
		foreach (XmlNode node in doc["root"]["games"].ChildNodes)
		{
			try
			{
				ReadGame ( node );
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning ("Error in ReadXML: " + ex.Message);
			}
		}
	}

	void ReadGame(XmlNode gameNode)
	{
		int gameId = int.Parse (gameNode.Attributes ["id"].Value);
		if (gameId == selfId)
		{
			return;
		}
		string gameName = gameNode.Attributes ["name"].Value;

		bool isHidden = false;
		// With default "hide", the game is hidden unless a show rule names selfId. With default
		// "show", it is shown unless a hide rule names selfId. A game with no show_rules is shown.
		XmlNode show_rules = gameNode ["show_rules"];
		if (show_rules != null)
		{
			if ( show_rules.Attributes ["default"].Value == "hide" )
			{
				isHidden = true;
				foreach (XmlNode rules in show_rules.ChildNodes)
				{
					if ( rules.Attributes ["action"].Value == "show" && int.Parse ( rules.Attributes ["id"].Value ) == selfId)
					{
						isHidden = false;
					}
				}
			}
			if ( show_rules.Attributes ["default"].Value == "show" )
			{
				isHidden = false;
				foreach (XmlNode rules in show_rules.ChildNodes)
				{
					if ( rules.Attributes ["action"].Value == "hide" && int.Parse ( rules.Attributes ["id"].Value ) == selfId)
					{
						isHidden = true;
					}
				}
			}
		}

		if (isHidden)
		{
			return;
		}

		foreach (XmlNode platform in gameNode.ChildNodes)
		{
			// Child element names are compared with the lowercased platform name, such as
			// "android" or "iphoneplayer". In the Windows editor, every child except show_rules is
			// read.
			if (Application.platform.ToString ().ToLower () == platform.Name || ( Application.platform == RuntimePlatform.WindowsEditor && platform.Name != "show_rules") )
			{
				ReadPlatform ( platform, gameId, gameName );
			}
		}	
	}

	void ReadPlatform(XmlNode platformNode, int id, string gameName)
	{
		string showHash = string.Empty;
		string url = string.Empty;

		PromoInfo newInfo = new PromoInfo ();
		newInfo.GameName = gameName;

		foreach (XmlNode node in platformNode.ChildNodes)
		{
			if (node.Name == "show_hash")
			{
				showHash = node.InnerText;
			}
			if (node.Name == "img_landscape")
			{
				newInfo.ImageUrlLanscape = node.InnerText;
			}
			if (node.Name == "img_portrait")
			{
				newInfo.ImageUrlPortrait = node.InnerText;
			}
			if (node.Name == "url")
			{
				url = node.InnerText;
			}
		}
		// The key is built from the game id, so dismissing one game's promotion leaves other games
		// eligible.
		string saveName = "show_hash_" + id;
		newInfo.UseAction = () =>
		{
			IsHaveBanner = false;
			PlayerPrefs.SetString (saveName, showHash);
			PlayerPrefs.Save ();
			Application.OpenURL (url);
		};
		newInfo.CloseAction = () =>
		{
			IsHaveBanner = false;
			PlayerPrefs.SetString (saveName, showHash);
			PlayerPrefs.Save ();
		};

		// A matching stored hash means this entry was already opened or closed, and the actions
		// built above are dropped. Changing show_hash in the list makes the entry eligible again.
		if ( PlayerPrefs.GetString ( saveName, string.Empty ) == showHash )
		{
			return;
		}

		info = newInfo;
	}
}

public class PromoInfo
{
	public string GameName;
	public string ImageUrlLanscape;
	public Texture2D ImageLanscape;
	public string ImageUrlPortrait;
	public Texture2D ImagePortrait;
	public System.Action UseAction;
	public System.Action CloseAction;
}
