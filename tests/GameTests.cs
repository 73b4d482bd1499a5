using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameTests : Player
{
	/// <summary>
	/// Index of the first control with exactly this style and text, or -1; the empty default
	/// matches controls drawn without text.
	/// </summary>
	int Find(string style, string text = "")
	{
		return Shown.Controls.FindIndex(c => c.Style == style && c.Text == text);
	}

	[Fact]
	public void G1_TapAddsTheScorePerTapAndPlaysTheTapSound()
	{
		NewGame();
		Do("click item_button", "click item_button", "click item_button", "wait 0.05");
		// A fresh game shows 3 after three taps, so each tap added one here.
		Assert.Contains("3", Shown.Labels);
		Assert.Contains("sound: tap", Output);
		Do("click Statistics", "wait 0.05");
		// Each figure on the statistics page is the label right after its caption, hence IndexOf
		// plus one.
		Assert.Equal("3", Shown.Labels[Shown.Labels.IndexOf("Cookies from taps") + 1]);
	}

	[Fact]
	public void G2_IncomeIsAddedEvery50Milliseconds()
	{
		Continue("total_score", "1", "building_1", "2");
		// Real time has to pass so that the game's 50 ms timer on the thread pool can add income
		// before the frame is read.
		Thread.Sleep(300);
		Do("wait 0.05");
		// Two of building_1 give 10 per second, 5 each.
		Assert.Contains("Per second: 10", Shown.Labels);
		Assert.NotEqual("0", Shown.Labels[0]);
		Do("click " + (Shown.Controls.FindIndex(c => c.Style == "info_button") + 1), "wait 0.05");
		Assert.NotEqual("0", Shown.Labels[Shown.Labels.IndexOf("Total earned") + 1]);
	}

	[Fact]
	public void G3_BuyingABuildingRaisesItsPriceAndUnlocksCountAchievements()
	{
		Continue("total_score", "20", "score", "20");
		Assert.Equal(1, Shown.Controls.Count(c => c.Style == "none"));
		// At a score of 20 the first rolling pin, priced 15, is affordable; afterwards the row
		// reads count 1 and price 17, and the score shows 20 − 15 = 5.
		Do("click " + After("Rolling pin"), "wait 0.05");
		Assert.Contains("sound: cash", Output);
		Assert.Contains("Play Games: achievement ACHIEVEMENT_ID_21", Output);
		Assert.Equal(new[] { "Rolling pin", "1", "17" }, Shown.Labels.SkipWhile(l => l != "Rolling pin").Take(3));
		Assert.Contains("5", Shown.Labels);
	}

	[Fact]
	public void G3_NoBuildingIsBoughtUnaffordableOrAt600()
	{
		// A score of 1e8 affords anything, yet no rolling pin is bought at 600; achive_new
		// pre-lists ids so they count as unlocked already.
		Continue("total_score", "1", "score", "1e8", "building_0", "600", "achive_new", "1:21:22:23:24:58:59:61:");
		// At 600 the row shows no price: the label after the count is already the next building.
		Assert.Equal(new[] { "Rolling pin", "600", "Grandma" }, Shown.Labels.SkipWhile(l => l != "Rolling pin").Take(3));
		Assert.Equal(7, Shown.Controls.Count(c => c.Style == "none"));
	}

	[Fact]
	public void G4_InfoShowsTheBuildingAndItsUpgradesUntilClosed()
	{
		Continue("total_score", "1", "building_0", "25");
		Do("click info_button", "wait 0.05");
		foreach (string label in new[] { "Rolling pin", "Base income", "Total cost", "Total earned", "Income", "Golden rolling pin", "Strong fingers I", "Requires:", "Rolling pin 40." }) {
			Assert.Contains(label, Shown.Labels);
		}
		Do("click Close", "wait 0.3");
		Assert.DoesNotContain("Base income", Shown.Labels);
	}

	[Fact]
	public void G5_OnlyAnOpenedAffordableUpgradeIsBought()
	{
		Continue("total_score", "1000", "score", "1000", "building_0", "40");
		Do("click info_button", "wait 0.05");
		// Of the two upgrades listed, the first is enabled and the second greyed.
		Assert.Equal(new[] { false, true }, Shown.Controls.Where(c => c.Style == "buy_upgrade").Select(c => c.Disabled));
		Do("click buy_upgrade", "wait 0.05");
		Assert.Contains("sound: cash", Output);
		Assert.Single(Shown.Controls, c => c.Style == "buy_upgrade");
		// The upgrade cost 500, so 1000 − 500 = 500 is shown as the score.
		Assert.Contains("500", Shown.Labels);
		// The first escape closes the info page and the second leaves the game, which saves the
		// run, so after Reload GetInt reads the stored status.
		Do("key escape", "key escape", "wait 0.1");
		Reload();
		Assert.Equal((int)UpgradeStatus.Purchased, PlayerPrefsFile.GetInt("upgrade_1", 0));
	}

	[Fact]
	public void G6_PurchasedUltimatesActAtTheStartAndEveryMinute()
	{
		PlayerPrefsFile.SetInt("upgrade_23", (int)UpgradeStatus.Purchased);
		Continue("total_score", "1", "building_3", "100", "building_2", "10");
		Reload();
		// Starting the run took 2 of building_2, from 10 to 8; a further minute of Host.Run takes
		// 2 more, to 6.
		Assert.Equal("8", PlayerPrefsFile.GetString("building_2", string.Empty));
		Host.Run(60, 0.5f);
		Reload();
		Assert.Equal("6", PlayerPrefsFile.GetString("building_2", string.Empty));
	}

	[Fact]
	public void G7_GoldButtonBuysAMinuteOfPremiumThenOpensTheMarket()
	{
		NewGame();
		// The gold button is the textless menu_button.H1; a new game's single gold buys a minute,
		// so gold drops to 0, the countdown reads 0:59 and item_button is gone meanwhile.
		Do("click " + Find("menu_button.H1"), "wait 0.2");
		Assert.Equal(0, Settings.Instance.Gold);
		Assert.Equal(-1, Shown.Find("item_button"));
		Assert.Contains("0:59", Shown.Labels);
		Do("click " + Find("menu_button.H1"), "wait 0.3");
		Assert.Contains("Remove the ad banner", Shown.Labels);
	}

	[Fact]
	public void G8_UnpaidPurchasesAddNothingAndGreyTheRowsWhilePending()
	{
		NewGame();
		Do("click Plus", "wait 0.3");
		int pack = After("3 gold");
		Do("click " + pack, "wait 0.01");
		// The row stays greyed while the purchase is pending; 0.01 later it is enabled again and
		// gold is still the 1 a new game starts with.
		Assert.True(Shown.Controls[pack].Disabled);
		Assert.Contains("buy net.dalrivex.tapthecookie.goldcookie_0 False", Output);
		Do("wait 0.01");
		Assert.False(Shown.Controls[pack].Disabled);
		Assert.Equal(1, Settings.Instance.Gold);
		Do("click Close", "wait 0.3");
		Assert.DoesNotContain("Remove the ad banner", Shown.Labels);
	}

	[Fact]
	public void G8_PaidPurchasesAddGoldOrRemoveTheBannerForGood()
	{
		// From here purchases are paid, so the 12 gold pack takes gold from 1 to 13.
		IAP.PayForTest(true);
		NewGame();
		Do("click Plus", "wait 0.3");
		Do("click " + After("12 gold"), "wait 0.05");
		Assert.Equal(13, Settings.Instance.Gold);
		Do("click " + After("Remove the ad banner"), "wait 0.05");
		Assert.True(Settings.Instance.HideBanner);
		Assert.DoesNotContain("Remove the ad banner", Shown.Labels);
		Reload();
		Assert.Equal(1, PlayerPrefsFile.GetInt("noad", 0));
	}

	[Fact]
	public void G8_FreeGoldRowPlaysAVideoUntilAllSharesAreDone()
	{
		NewGame();
		Do("click Plus", "wait 0.3");
		Do("click " + After("Watch a video for free gold"), "wait 0.05");
		Assert.Contains("Vungle: rewarded video watched", Output);
		Assert.Equal(2, Settings.Instance.Gold);
		// The free gold row stays while only two share flags are set and goes once sharedV is set
		// too.
		PlayerPrefsFile.SetInt("sharedT", 1);
		PlayerPrefsFile.SetInt("sharedF", 1);
		Do("wait 0.05");
		Assert.Contains("Watch a video for free gold", Shown.Labels);
		PlayerPrefsFile.SetInt("sharedV", 1);
		Do("wait 0.05");
		Assert.DoesNotContain("Watch a video for free gold", Shown.Labels);
	}

	[Fact]
	public void G9_StatisticsShowFiguresAchievementsAndShares()
	{
		Continue("total_score", "1234", "achive_new", "1:2:");
		Do("click Statistics", "wait 0.05");
		// Two ids in achive_new show as 2 unlocked out of 69.
		Assert.Contains("[2/69]", Shown.Labels);
		Assert.Equal("1234", Shown.Labels[Shown.Labels.IndexOf("Cookies baked in all") + 1]);
		Do("click t_button");
		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=1234+cookies+baked", Output);
		Do("click share_button", "wait 0.3");
		// The last v_button is the one on the share page just opened; its link carries the image
		// address URL-encoded.
		Do("click " + Shown.Controls.FindLastIndex(c => c.Style == "v_button"));
		Assert.Contains("http%3A%2F%2Fcookie-site.example%2Fimg%2F1.png", Output);
		Do("click Leaderboard", "click Achievements");
		Assert.Contains("Play Games: leaderboards", Output);
		Assert.Contains("Play Games: achievements", Output);
		Do("click arrow_back", "wait 0.05");
		Assert.DoesNotContain("[2/69]", Shown.Labels);
	}

	[Fact]
	public void G10_AchievementsUnlockAreSavedAndShownOneAtATime()
	{
		// The empty achive_new overrides the 1: that Continue would store; a total of 1000 unlocks
		// two achievements, and their notices come one after another, so Baker 2 shows only once
		// Host.Run has passed 3.1 seconds.
		Continue("total_score", "1000", "achive_new", "");
		Assert.Contains("Baker 1", Shown.Labels);
		Assert.DoesNotContain("Baker 2", Shown.Labels);
		Assert.Contains("sound: achieve", Output);
		Assert.Contains("Play Games: achievement ACHIEVEMENT_ID_2", Output);
		Host.Run(3.1f);
		Assert.Contains("Baker 2", Shown.Labels);
		Do("key escape", "wait 0.05");
		Reload();
		Assert.Equal("1:2:", PlayerPrefsFile.GetString("achive_new", string.Empty));
	}

	[Fact]
	public void G11_ProgressIsSavedEncryptedWhenLeavingAndReadBack()
	{
		Continue("total_score", "20", "score", "20");
		// Leaving through Main menu saves the run, and progress.dat is then checked in both its
		// stored and decrypted forms.
		Do("click " + After("Rolling pin"), "wait 0.05", "click Main menu", "wait 0.05");
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
		string file = File.ReadAllText(Path.Combine(data, "progress.dat"));
		Assert.DoesNotContain("building_0", file);
		Assert.Contains("<building_0>1</building_0>", Hystory.Decrypt(file));
		Reload();
		Open("Continue");
		Assert.Equal(new[] { "Rolling pin", "1" }, Shown.Labels.SkipWhile(l => l != "Rolling pin").Take(2));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void G12_PauseSavesAndSubmitsScoresOnlyWhileSignedIn(bool signedOut)
	{
		PlayGameServices.RefuseSignIn = signedOut;
		Continue("total_score", "20", "score_taps", "7");
		Do("pause");
		Assert.Equal(!signedOut, Output.Contains("Play Games: score LEADERBOARD_TAPS_ID = 7"));
		Assert.True(File.Exists(Path.Combine(data, "progress.dat")));
	}

	[Fact]
	public void G13_BackClosesStatisticsInfoMarketThenReturnsToTheMenu()
	{
		NewGame();
		Do("click Statistics", "wait 0.05", "key escape", "wait 0.05");
		Assert.DoesNotContain("General", Shown.Labels);
		// With info and market both open, one escape leaves the market on screen and the next
		// clears both.
		Do("click info_button", "wait 0.3", "click Plus", "wait 0.3", "key escape", "wait 0.3");
		Assert.Contains("Remove the ad banner", Shown.Labels);
		Do("key escape", "wait 0.3");
		Assert.DoesNotContain("Remove the ad banner", Shown.Labels);
		Assert.DoesNotContain("Base income", Shown.Labels);
		Do("key escape", "wait 0.05");
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
	}

	[Fact]
	public void G14_ADragOnTheRightHalfScrollsTheStatisticsWithInertia()
	{
		NewGame();
		// Dragging 200 pixels down at x 1000 scrolls by 200; after release the scroll keeps
		// moving, while a drag at x 300 scrolls nothing.
		Do("click Statistics", "wait 0.05", "touch 1000 300", "touch 1000 400", "touch 1000 500");
		Assert.Equal(200, Shown.Scrolls[0].y);
		Do("release", "wait 0.1");
		Assert.True(Shown.Scrolls[0].y > 200);
		Do("touch 300 300");
		float scrolled = Shown.Scrolls[0].y;
		Do("touch 300 400");
		Assert.Equal(scrolled, Shown.Scrolls[0].y);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void G15_BannerIsShownInTheGameUnlessBoughtOff(int noad)
	{
		// A noad of 1 keeps the banner from being shown in the game.
		PlayerPrefsFile.SetInt("noad", noad);
		NewGame();
		Assert.Equal(noad == 0, Output.Contains("banner: shown"));
	}
}
