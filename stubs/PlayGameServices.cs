// Stand-in for the Play Games services plug-in (sign-in, leaderboards, achievements): sign-in
// succeeds unless a test has set it to refuse; scores and achievements are kept and printed.
using System;
using System.Collections.Generic;
using System.Linq;

public static class PlayGameServices
{
	static bool signedIn;
	static Dictionary<string, long> scores;
	static List<string> achievements;

	/// <summary>
	/// Set only by a test's own call: sign-in then fails.
	/// </summary>
	public static bool RefuseSignIn;

	public static void authenticate()
	{
		if (RefuseSignIn) {
			Console.WriteLine("Play Games: sign-in failed");
			return;
		}
		signedIn = true;
		Console.WriteLine("Play Games: signed in");
		GPGManager.RaiseAuthenticationSucceeded("player");
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		(scores = scores ?? new Dictionary<string, long>())[leaderboardId] = score;
		Console.WriteLine("Play Games: score " + leaderboardId + " = " + score);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		(achievements = achievements ?? new List<string>()).Add(achievementId);
		Console.WriteLine("Play Games: achievement " + achievementId);
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
	}

	public static void showLeaderboards()
	{
		Console.WriteLine("Play Games: leaderboards " + string.Join(", ", (scores ?? new Dictionary<string, long>()).Select(p => p.Key + " = " + p.Value)));
	}

	public static void showAchievements()
	{
		Console.WriteLine("Play Games: achievements " + string.Join(", ", (achievements ?? new List<string>()).Distinct()));
	}
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;

	internal static void RaiseAuthenticationSucceeded(string playerId)
	{
		if (authenticationSucceededEvent != null) {
			authenticationSucceededEvent(playerId);
		}
	}
}
