using UnityEngine;

public class Settings {
	public const int GOLD_BONUS_COST = 1;
	public const int GOLD_BONUS_DURATION = 60;

	private static Settings inst;

	/// <summary>
	/// Public fields, so writing them directly changes nothing on disk until AddGold, BuyItem or
	/// SavePrem saves.
	/// </summary>
	public int Gold;
	public bool HideBanner;

	public static Settings Instance {
		get {
			if (inst == null) {
				inst = new Settings();
				inst.Init();
			}
			return inst;
		}
	}

	void Init() {
		L.Init(PlayerPrefs.GetString("locale", "english"));
		// The sound flag starts false, so a stored 1 makes the setter write 1 back to PlayerPrefs.
		SoundManager.Instance.Enabled = PlayerPrefs.GetInt("sound", 1) == 1;
		Gold = PlayerPrefsFile.GetInt("gold", 1);
		HideBanner = PlayerPrefsFile.GetInt("noad", 0) == 1;
	}

	/// <summary>
	/// count is not checked, so a negative value lowers Gold.
	/// </summary>
	public void AddGold(int count) {
		Gold += count;
		PlayerPrefsFile.SetInt("gold", Gold);
		PlayerPrefsFile.Save();
	}

	public void SavePrem() {
		PlayerPrefsFile.SetInt("noad", HideBanner ? 1 : 0);
		PlayerPrefsFile.SetInt("gold", Gold);
		PlayerPrefsFile.Save();
	}

	public void RemoveBanner() {
		HideBanner = true;
		PlayerPrefsFile.SetInt("noad", 1);
		PlayerPrefsFile.Save();
		AdMobSelector.Instance.Hide();
	}

	/// <summary>
	/// With Gold 5 and price 3, Gold becomes 2 and true is returned; with Gold 2 the call returns
	/// false and nothing is saved.
	/// </summary>
	public bool BuyItem(int price) {
		if (Gold < price) {
			return false;
		}

		Gold -= price;
		PlayerPrefsFile.SetInt("gold", Gold);
		PlayerPrefsFile.Save();

		return true;
	}

	//Messages

	public string FacebookMainText() {
		// The three main share texts all use image 0.
		return GetFacebookText(MainText, ImageLink(0));
	}

	public string TwitterMainText() {
		return GetTwitterText(MainText, ImageLink(0));
	}

	public string VkMainText() {
		return GetVkText(MainText, ImageLink(0));
	}

	public string AchieveTextVk(string message, int imageId) {
		// The result is the achieve_share text, a space, then the message in single quotes.
		return GetVkText(string.Format("{0} '{1}'", L._("achieve_share"), message), ImageLink(imageId));
	}

	public string AchieveTextFacebook(string message, int imageId) {
		return GetFacebookText(string.Format("{0} '{1}'", L._("achieve_share"), message), ImageLink(imageId));
	}

	public string AchieveTextTwitter(string message, int imageId) {
		return GetTwitterText(string.Format("{0} '{1}'", L._("achieve_share"), message), ImageLink(imageId));
	}

	public string ShareStatsVk(string message) {
		return GetVkText(message, ImageLink(0));
	}

	public string ShareStatsFacebook(string message) {
		return GetFacebookText(message, ImageLink(0));
	}

	public string ShareStatsTwitter(string message) {
		return GetTwitterText(message, ImageLink(0));
	}

	private string GetFacebookText(string messageText, string imgLink) {
		// GameLink fills both link and redirect_uri; the title goes in name.
		string linkText = string.Format("https://m.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link={0}&redirect_uri={0}&name={1}&description={2}&picture={3}", 
			WWW.EscapeURL(GameLink), WWW.EscapeURL("Tap the Cookie"), WWW.EscapeURL(messageText), WWW.EscapeURL(imgLink));
		return linkText;
	}

	/// <summary>
	/// The title and link are fixed, and the message becomes the description.
	/// </summary>
	private string GetVkText(string messageText, string imgLink) {
		var url = "http://vk.com/share.php?url=";
		url += WWW.EscapeURL(GameLink);
		url += "&title=" + WWW.EscapeURL("Tap the Cookie");
		url += "&image=" + WWW.EscapeURL(imgLink);
		url += "&description=" + WWW.EscapeURL(messageText);
		return url;
	}

	private string GetTwitterText(string messageText, string imgLink) {
		string linkText = "https://twitter.com/intent/tweet?text=";
		linkText += WWW.EscapeURL(messageText);
		linkText += "&url=" + WWW.EscapeURL(GameLink);

		return linkText;
	}

	/// <summary>
	/// imageId 7 gives a link ending in /img/7.png.
	/// </summary>
	private string ImageLink(int imageId) {
		return "http://cookie-site.example/img/" + imageId + ".png";
	}

	private string GameLink {
		get {
			return "http://cookie-site.example";
		}
	}

	private string MainText {
		get {
			return "Bake billions cookies on your smartphone or tablet! Tap the Cookie!";
		}
	}
}
