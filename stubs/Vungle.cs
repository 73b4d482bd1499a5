// Stand-in for the Vungle plug-in (rewarded video ads): after init an ad is playable, and playAd
// reports a view watched to the end. No video is shown.
using System;

public class AdFinishedEventArgs : EventArgs
{
}

public static class Vungle
{
	public static event Action<bool> adPlayableEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	public static void init(string androidAppId, string iosAppId, string winAppId)
	{
		if (adPlayableEvent != null) {
			adPlayableEvent(true);
		}
	}

	public static void playAd()
	{
		Console.WriteLine("Vungle: rewarded video watched");
		if (onAdFinishedEvent != null) {
			onAdFinishedEvent(new AdFinishedEventArgs());
		}
	}
}
