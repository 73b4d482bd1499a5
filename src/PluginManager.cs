/*
 * Creates a persistent manager object on the first Init that starts the promo banner, purchases,
 * games-service sign-in and the Vungle ad plugin, then routes achievement, leaderboard and score
 * calls to the games service. FreeGold plays an ad and grants one gold when the finished event
 * arrives, sharing IAPManager.isWaitResult as a busy flag with purchases. PlayerPrefs are saved on
 * pause, resume and destroy.
 */
using System.Collections;
using UnityEngine;

public class PluginManager : MonoBehaviour
{
    public static PluginManager Instance = null;
    public static bool adsAvaliable = false; 
    private static bool showAd;

    public static void Init()
    {
    // Second and later calls return here, so the manager, plugin setup and event handlers exist
    // only once.
    if(PluginManager.Instance)
      return;
    GameObject managerObject = new GameObject("PluginManager");
    DontDestroyOnLoad(managerObject);
    PluginManager.Instance = managerObject.AddComponent<PluginManager>();

    managerObject.AddComponent<PromoBanner>();

    IAPManager.Init();
    PlayGameServices.authenticate ();

    Vungle.adPlayableEvent  += (isAdAvailable) => {
        PluginManager.adsAvaliable = isAdAvailable;
    };
    Vungle.init("YOUR_VUNGLE_APP_ID", "", ""); // Android, iOS, Windows Phone 8
    Vungle.onAdFinishedEvent += CompleteViewAd;
    }

    public void FreeGold()
    {
        if (!PluginManager.adsAvaliable)
          return;
        // showAd marks that the next finished ad was requested here; BuyingProgress clears the
        // busy flag after about three seconds even if no event arrives.
        showAd = true;
        IAPManager.Instance.isWaitResult = true;
        Vungle.playAd();
        StartCoroutine(IAPManager.Instance.BuyingProgress());
    }

	/// <summary>
	/// Raises the complete view ad event. Пользователь досмотрел рекламу
	/// </summary>
	private static void CompleteViewAd(AdFinishedEventArgs args)
	{
        IAPManager.Instance.isWaitResult = false;
        // Ads that finish without a FreeGold request grant nothing, and resetting showAd limits
        // each request to one gold.
        if (showAd)
        {
            Settings.Instance.AddGold(1);
            showAd = false;
        }
	}

	void OnApplicationPause(bool pauseStatus)
	{
		OnDestroy();
	}

	void OnDestroy()
	{
		PlayerPrefs.Save();
	}

    public bool IsNeedConnect()
    {
        return !PlayGameServices.isSignedIn();
    }

    public void ShowAchievements()
    {
        PlayGameServices.showAchievements();
    }

    public void ShowLeaderboards(string key="")
    {
        PlayGameServices.showLeaderboards();
    }

    public void ReportScore(string key, int value)
    {
        PlayGameServices.submitScore(key, value);
    }

    public void UnlockAchievement(string key)
    {
        PlayGameServices.unlockAchievement(key,false);
    }

    public void IncrementAchievement(string key, int count, int max)
    {
        PlayGameServices.incrementAchievement(key, count );
    }

    public void SetAchievementProgress(string key, int value, int max)
    {
    }

	public void DelayedAction(float duration, System.Action action)
	{
		StartCoroutine(Action(duration, action));
	}

	IEnumerator Action(float duration, System.Action action)
	{
		yield return new WaitForSeconds(duration);
		action();
	}
}
