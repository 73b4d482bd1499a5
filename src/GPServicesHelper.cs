/*
 * Opens Play Games achievements or leaderboards, signing in first when needed: a signed-out
 * request is stored as a single pending callback and replayed when the authentication-succeeded
 * event fires.
 */
using UnityEngine;

internal class GPServicesHelper
{
	private static GPServicesHelper instance;
	private System.Action onAuthAction;

	private GPServicesHelper ()
	{
		// Subscribed once, because only Instance creates the object.
		GPGManager.authenticationSucceededEvent += OnAuthSuccess;
	}

	public static GPServicesHelper Instance {
		get {
			if (instance == null) {
				instance = new GPServicesHelper ();
			}
			return instance;
		}
	}

	public bool IsNeedConnect ()
	{
		return !PlayGameServices.isSignedIn ();
	}

	public void ShowAchievements ()
	{
		if (IsNeedConnect ()) {
			// Only one request is kept; a newer one replaces it.
			onAuthAction = delegate {
				ShowAchievements ();
			};
			PlayGameServices.authenticate ();
		} else {
			PlayGameServices.showAchievements ();
		}
	}

	public void ShowLeaderboards (string key = "")
	{
		if (IsNeedConnect ()) {
            onAuthAction = delegate
            {
                ShowLeaderboards(string.Empty);
            };
			PlayGameServices.authenticate ();
		} else {			
			PlayGameServices.showLeaderboards ();	
		}
	}

	public void Authenticate ()
	{
		PlayGameServices.authenticate ();
	}

	void OnAuthSuccess (string data)
	{
		if (onAuthAction != null) {
			onAuthAction ();
		}
		// Cleared after running so a later sign-in does not replay it.
		onAuthAction = null;
	}

	public void ReportScore (string key, int value)
	{
		// Scores are dropped, not queued, while signed out.
		if (PlayGameServices.isSignedIn ()) {
			PlayGameServices.submitScore (key, value);
		}
	}
}
