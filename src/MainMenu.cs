/*
 * Draws the main menu with Unity's immediate-mode GUI, rebuilding every control on each OnGUI
 * call. Start forces the Settings singleton to load, caches a dim overlay texture and the locale
 * icons, and reads gold; Update handles the Escape key. OnGUI first gives way to the promo banner.
 * It then draws a top bar, a bottom bar of locale and share buttons, and one of three centre
 * panels, chosen by messageText, then showMessage, then neither. Buttons that start a scene load
 * set disableGUI and isLoadindScene, which grey out the controls and draw a spinner overlay until
 * the scene changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MainMenu : MonoBehaviour {
	/// <summary>
	/// Half-transparent black texture drawn behind both spinner overlays.
	/// </summary>
	Texture2D blackPixel;

	/// <summary>
	/// Set when New Game is pressed while saved progress exists, and shows the start-over
	/// confirmation panel.
	/// </summary>
	bool showMessage;
	bool disableGUI = false;

	/// <summary>
	/// Public static, so any code can set it; while it is non-empty its panel takes precedence over
	/// the other centre panels, and Ok clears it.
	/// </summary>
	public static string messageText = string.Empty;

	Dictionary<string, Texture2D> localeIcons;

	void Start() {
		// Reading the instance runs Settings.Init on first access, which loads locale, sound and
		// gold before anything below uses them.
		Settings.Instance.ToString();
		PluginManager.Init();

		blackPixel = GUIPlus.GetFilledTexture(new Color(0,0,0,0.5f));
		// Keys are lowercased texture names, so OnGUI's lookup by locale needs a texture under
		// Textures/locales whose lowercased name equals each locale string.
		localeIcons = Resources.LoadAll("Textures/locales")
				.Select<Object, Texture2D>((o) => { return o as Texture2D; })
				.ToDictionary((o) => { return o.name.ToLower(); });

		Settings.Instance.Gold = PlayerPrefsFile.GetInt("gold", 2);

		AdMobSelector.Instance.Hide();
	}
	
	void Update() {
		// Escape first closes the start-over confirmation and quits only when it is not shown; the
		// messageText panel is not closed by Escape.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (showMessage) {
				showMessage = false;
			} else {
				Application.Quit();
			}
		}
	}

	/// <summary>
	/// Never reset, so once a load starts the spinner stays until the scene is replaced.
	/// </summary>
	bool isLoadindScene = false;

	void OnGUI() {
		GUIPlus.ConfigSkin();
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), Resources.Load("Textures/MainMenuBg") as Texture2D, ScaleMode.ScaleAndCrop);

		// While the promo banner is still loading, only a dimmed screen with a spinner is drawn,
		// and the menu is skipped for this frame.
		if (!Settings.Instance.HideBanner && PromoBanner.IsLoading) {
			GUIStyle style = new GUIStyle("center.H1");
			style.normal.background = blackPixel;
			GUI.Label(GUIPlus.ScreenRect, string.Empty, style);
			
			float size = Screen.height * 0.5f;
			// Rotates 100 degrees per second of real time, so one full turn takes 3.6 seconds.
			float angle = Time.realtimeSinceStartup * 100;
			// The matrix is restored so the rotation does not apply to anything drawn afterwards.
			Matrix4x4 oldMat = GUI.matrix;
			GUIUtility.RotateAroundPivot(angle, GUIPlus.ScreenCenter);
			GUI.Label(new Rect(Screen.width / 2 - size / 2, Screen.height / 2 - size / 2, size, size), string.Empty, "item_button");
			GUI.matrix = oldMat;

			return;
		} else if (PromoBanner.IsHaveBanner && PromoBanner.Draw()) {
			return;
		}

		// After a scene load starts, every following control is drawn disabled, so nothing can be
		// clicked twice.
		GUI.enabled = !disableGUI;

		// Sizes scale with screen height: at 1080 pixels the bars are 108 tall and the spacing is
		// 21.6.
		float baseSize = Screen.height * 0.1f;
		float nextBaseSpace = baseSize * 0.2f;

		// Progress counts as present when total_score is not the string "0"; GetString also stores
		// "0" for a missing key, so a later Save writes that entry.
		bool showContinue = (PlayerPrefsFile.GetString("total_score", "0") != "0");

		GUILayout.BeginArea(new Rect(nextBaseSpace, nextBaseSpace, Screen.width - nextBaseSpace * 2, baseSize + nextBaseSpace));
		GUILayout.BeginHorizontal();
		{
			if (GUIPlus.Button("MoreGames", GUILayout.Height(baseSize), GUILayout.Width(baseSize * 3))) {
				disableGUI = true;
				isLoadindScene = true;
				Application.LoadLevelAsync("GameBrowser");
			}
			GUILayout.FlexibleSpace();

			GUILayout.FlexibleSpace();

			// The toggle assigns Enabled on every frame, but the setter writes PlayerPrefs only
			// when the value changes.
			SoundManager.Instance.Enabled = GUILayout.Toggle(SoundManager.Instance.Enabled, string.Empty, "sound_button", GUILayout.Height(baseSize), GUILayout.Width(baseSize));
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(nextBaseSpace, Screen.height - baseSize - nextBaseSpace, Screen.width - nextBaseSpace * 2, baseSize));
		GUILayout.BeginHorizontal();
		{
			foreach (string locale in L.Localization.Locales) {
				if (GUILayout.Button(localeIcons[locale], GUIStyle.none, GUILayout.Height(baseSize), GUILayout.Width(baseSize))) {
					// Clicking the current locale does nothing; a different one is switched to and
					// stored in Unity's PlayerPrefs, where Settings.Init reads it on the next
					// start.
					if (locale != L.Localization.CurrentLanguage) {
						L.Localization.SwitchToLocale(locale);
						PlayerPrefs.SetString("locale", locale);
						PlayerPrefs.Save();
					}
				}
				GUILayout.Space(nextBaseSpace);
			}

			GUILayout.FlexibleSpace();

			if (GUIPlus.Button(string.Empty, "t_button", GUILayout.Height(baseSize), GUILayout.Width(baseSize))) {
				Application.OpenURL(Settings.Instance.TwitterMainText());
				// The sharedT, sharedF and sharedV flags survive PlayerPrefsFile.DeleteAll, so
				// starting a new game keeps them.
				PlayerPrefsFile.SetInt("sharedT", 1);
				PlayerPrefsFile.Save();
			}
			GUILayout.Space(nextBaseSpace);
			if (GUIPlus.Button(string.Empty, "f_button", GUILayout.Height(baseSize), GUILayout.Width(baseSize))) {
				Application.OpenURL(Settings.Instance.FacebookMainText());
				PlayerPrefsFile.SetInt("sharedF", 1);
				PlayerPrefsFile.Save();
			}
			GUILayout.Space(nextBaseSpace);
			if (GUIPlus.Button(string.Empty, "v_button", GUILayout.Height(baseSize), GUILayout.Width(baseSize))) {
				Application.OpenURL(Settings.Instance.VkMainText());
				PlayerPrefsFile.SetInt("sharedV", 1);
				PlayerPrefsFile.Save();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		// At 1080 pixels tall the centre panel is 594 wide and the main buttons are 162 tall.
		float popupWidth = Screen.height * 0.55f;
		float buttonSize = Screen.height * 0.15f;

		// Only one centre panel shows per frame: messageText first, then the confirmation, then
		// the main buttons.
		if (messageText != string.Empty) {
			GUILayout.BeginArea(new Rect(Screen.width / 2 - popupWidth / 2, 0, popupWidth, Screen.height));
			GUILayout.FlexibleSpace();

			GUIStyle s = new GUIStyle("score.H1");
			s.wordWrap = true;
			GUILayout.Label(L._(messageText), s);
			GUILayout.Space(buttonSize * 0.2f);
			GUILayout.BeginHorizontal();
			if (GUIPlus.Button("ok", "menu_button.H1", GUILayout.Height(buttonSize * 0.5f))) {
				messageText = string.Empty;
			}
			GUILayout.EndHorizontal();

			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		} else if (showMessage) {
			GUILayout.BeginArea(new Rect(Screen.width / 2 - popupWidth / 2, 0, popupWidth, Screen.height));
			GUILayout.FlexibleSpace();

			GUIStyle s = new GUIStyle("score.H1");
			s.wordWrap = true;
			GUILayout.Label(L._("realy_start_new"), s);
			GUILayout.BeginHorizontal();
			// Yes wipes progress and saves before loading the game, with DeleteAll keeping gold,
			// the ad flag and the share flags; No loads the game with progress intact.
			if (GUIPlus.Button(L._("yes"), "menu_button.H1", GUILayout.Height(buttonSize * 0.5f))) {
				disableGUI = true;
				PlayerPrefsFile.DeleteAll();
				PlayerPrefsFile.Save();
				isLoadindScene = true;
				Application.LoadLevelAsync("game");
			}
			GUILayout.Space(buttonSize * 0.2f);
			if (GUIPlus.Button(L._("no"), "menu_button.H1", GUILayout.Height(buttonSize * 0.5f))) {
				disableGUI = true;
				isLoadindScene = true;
				Application.LoadLevelAsync("game");
			}
			GUILayout.Space(buttonSize * 0.1f);
			GUILayout.EndHorizontal();

			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		} else {
			GUILayout.BeginArea(new Rect(Screen.width / 2 - popupWidth / 2, 0, popupWidth, Screen.height));
			GUILayout.FlexibleSpace();
			if (GUIPlus.Button(L._("new_game"), "menu_button.H1", GUILayout.Height(buttonSize))) {
				// When progress exists, New Game asks for confirmation instead of wiping at once.
				if (showContinue) {
					showMessage = true;
				} else {
					disableGUI = true;
					PlayerPrefsFile.DeleteAll();
					PlayerPrefsFile.Save();
					isLoadindScene = true;
					Application.LoadLevelAsync("game");
				}
			}
			GUILayout.Space(buttonSize * 0.1f);

			// Continue is enabled only when progress exists and no load is running; the line after
			// it restores the shared enabled state.
			GUI.enabled = showContinue && !disableGUI;
			if (GUIPlus.Button(L._("continue"), "menu_button.H1", GUILayout.Height(buttonSize))) {
				disableGUI = true;
				isLoadindScene = true;
				Application.LoadLevelAsync("game");
			}
			GUI.enabled = !disableGUI;
			GUILayout.Space(buttonSize * 0.1f);
			// Shows a sign-in button while GPServicesHelper reports that a connection is needed,
			// otherwise a leaderboard button.
			if (GPServicesHelper.Instance.IsNeedConnect()) {
				GUIStyle style = new GUIStyle("menu_button.H1");
				int size = (int)(Screen.width * 0.02f);
				style.padding = new RectOffset(size, size, 0, 0);

				if (GUILayout.Button(new GUIContent(L._("google_play_service"), Resources.Load("Textures/play_games_logo") as Texture2D), style, GUILayout.Height(buttonSize))) {
					GPServicesHelper.Instance.Authenticate();
				}
			} else if (GUILayout.Button(L._("leaderboard"), "menu_button.H1", GUILayout.Height(buttonSize))) {
				GPServicesHelper.Instance.ShowLeaderboards(string.Empty);
			}
			GUI.enabled = true;
			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		}

		// Drawn last, so the overlay and spinner cover every control drawn above.
		if (isLoadindScene) {
			GUIStyle style = new GUIStyle("center.H1");
			style.normal.background = blackPixel;
			GUI.Label(GUIPlus.ScreenRect, string.Empty, style);

			float size = Screen.height * 0.5f;
			float angle = Time.realtimeSinceStartup * 100;
			Matrix4x4 oldMat = GUI.matrix;
			GUIUtility.RotateAroundPivot(angle, GUIPlus.ScreenCenter);
			GUI.Label(new Rect(Screen.width / 2 - size / 2, Screen.height / 2 - size / 2, size, size), string.Empty, "item_button");
			GUI.matrix = oldMat;
		}
	}
}
