/*
 * Wraps the AdMobAndroid plugin behind a lazily created Instance, whose first access constructs
 * the object and initialises the plugin. The other methods show or hide a bottom banner, show an
 * interstitial only when one is ready, or refresh ads.
 */
using UnityEngine;

public class AdMobSelector 
{
	private static AdMobSelector inst;
	public static AdMobSelector Instance
	{
	get
	{
	if (inst == null)
	inst = new AdMobSelector();
	return inst;
	}
	}
	
	public AdMobSelector()
	{
		StartAndroid ();
	}

	static void StartAndroid()
	{
		AdMobAndroid.init ("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
	}

	void StartIOs()
	{
	}
	
	public void Hide()
	{
		AdMobAndroid.hideBanner (true);
	}
	
	public void Show()
	{
		AdMobAndroid.createBanner (AdMobAndroidAd.Banner, AdMobAdPlacement.BottomCenter);
		AdMobAndroid.hideBanner (false);
	}

	public void ShowInterstital()
	{
		if ( AdMobAndroid.isInterstitalReady () ) 
		{
			AdMobAndroid.displayInterstital ();
		}
	}

	public void RefreshAd()
	{
		AdMobAndroid.refreshAd ();
	}

}
