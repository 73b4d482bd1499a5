// Stand-in for the AdMob Android plug-in (ad banner and interstitials): it shows no ad, it prints
// the banner's state, and no interstitial is ever ready.
using System;

public enum AdMobAndroidAd
{
	Banner,
}

public enum AdMobAdPlacement
{
	BottomCenter,
}

public static class AdMobAndroid
{
	public static void init(string publisherId)
	{
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Console.WriteLine("banner: created at " + placement);
	}

	public static void hideBanner(bool shouldHide)
	{
		Console.WriteLine(shouldHide ? "banner: hidden" : "banner: shown");
	}

	public static bool isInterstitalReady()
	{
		return false;
	}

	public static void displayInterstital()
	{
	}

	public static void refreshAd()
	{
	}
}
