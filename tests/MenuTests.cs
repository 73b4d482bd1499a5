using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Player
{
	[Fact]
	public void M1_StartLoadsSettingsStartsThePluginsAndHidesTheBanner()
	{
		// Locale and sound go to PlayerPrefs, gold and noad to PlayerPrefsFile, both saved before
		// Menu so the start reads them.
		PlayerPrefs.SetString("locale", "russian");
		PlayerPrefs.SetInt("sound", 0);
		PlayerPrefsFile.SetInt("gold", 7);
		PlayerPrefsFile.SetInt("noad", 1);
		PlayerPrefsFile.Save();
		Menu();
		Assert.Contains("Новая игра", Shown.Labels.Concat(Shown.Controls.Select(c => c.Text)));
		Assert.False(SoundManager.Instance.Enabled);
		Assert.Equal(7, Settings.Instance.Gold);
		Assert.True(Settings.Instance.HideBanner);
		Assert.NotNull(IAPManager.Instance);
		Assert.True(PluginManager.adsAvaliable);
		Assert.Contains("Play Games: signed in", Output);
		// With noad set, the banner is hidden and that is the last line printed.
		Assert.EndsWith("banner: hidden", Output.Trim());
	}

	[Fact]
	public void M2_NewGameWithoutASavedRunWipesProgressButKeepsPurchases()
	{
		// With no total_score saved, New game starts at once: score resets to 0, gold saved as 0
		// reads back as 1, and the share flag is kept.
		PlayerPrefsFile.SetString("score", "50");
		PlayerPrefsFile.SetInt("gold", 0);
		PlayerPrefsFile.SetInt("sharedF", 1);
		PlayerPrefsFile.Save();
		NewGame();
		Assert.Contains("Statistics", Shown.Controls.Select(c => c.Text));
		Reload();
		Assert.Equal("0", PlayerPrefsFile.GetString("score", "none"));
		Assert.Equal(1, PlayerPrefsFile.GetInt("gold", 0));
		Assert.Equal(1, PlayerPrefsFile.GetInt("sharedF", 0));
	}

	[Theory]
	[InlineData("Yes", "0")]
	[InlineData("No", "50")]
	public void M2_NewGameWithASavedRunAsksFirst(string answer, string score)
	{
		// A saved total_score makes New game ask first; escape cancels the question without
		// quitting, Yes starts from 0 and No keeps the 50.
		PlayerPrefsFile.SetString("total_score", "100");
		PlayerPrefsFile.SetString("score", "50");
		PlayerPrefsFile.Save();
		Menu();
		Do("click New game", "wait 0.05");
		Assert.Contains(L._("realy_start_new"), Shown.Labels);
		Do("key escape", "wait 0.05");
		Assert.False(Host.Stopped);
		Assert.DoesNotContain(L._("realy_start_new"), Shown.Labels);
		Do("click New game", "wait 0.05");
		Open(answer);
		Assert.Contains("Statistics", Shown.Controls.Select(c => c.Text));
		Assert.Contains(score, Shown.Labels);
	}

	[Fact]
	public void M3_ContinueIsGreyedWithoutASavedScoreAndOpensTheSavedRun()
	{
		Menu();
		Assert.True(Button("Continue").Disabled);
		Continue("total_score", "100", "score", "42");
		Assert.Contains("42", Shown.Labels);
	}

	[Fact]
	public void M4_LanguageSwitchesEveryTextAndIsKept()
	{
		Menu();
		Do("click russian", "wait 0.05");
		Assert.Equal("Новая игра", Shown.Controls[Shown.Find("menu_button.H1")].Text);
		// The locale is stored as a tab-separated line in playerprefs.txt.
		Assert.Contains("locale\trussian", File.ReadAllText(Path.Combine(data, "playerprefs.txt")));
		Do("click english", "wait 0.05");
		Assert.Equal("New game", Shown.Controls[Shown.Find("menu_button.H1")].Text);
		// A capitalised name still selects the locale, reported in lower case.
		L.Localization.SwitchToLocale("Russian");
		Assert.Equal("russian", L.Localization.CurrentLanguage);
	}

	[Fact]
	public void M5_SoundOffIsKeptAndSilencesEverySound()
	{
		Menu();
		Do("click sound_button", "wait 0.05");
		Assert.Contains("sound\t0", File.ReadAllText(Path.Combine(data, "playerprefs.txt")));
		Open("New game");
		Do("click item_button", "wait 0.05");
		Assert.DoesNotContain("sound:", Output);
	}

	[Fact]
	public void M6_ShareOpensTheAddressAndSetsTheSharedFlag()
	{
		Menu();
		Do("click t_button", "click f_button", "click v_button");
		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=", Output);
		Assert.Contains("OpenURL: https://m.facebook.com/dialog/feed?", Output);
		Assert.Contains("OpenURL: http://vk.com/share.php?url=", Output);
		// The regex takes the title sent in one share address and checks that the same text is
		// sent as name in another; afterwards all three shared flags are set.
		Assert.Contains("&name=" + Regex.Match(Output, "&title=([^&]+)&").Groups[1].Value + "&", Output);
		Reload();
		Assert.Equal(3, new[] { "sharedT", "sharedF", "sharedV" }.Sum(k => PlayerPrefsFile.GetInt(k, 0)));
	}

	[Fact]
	public void M7_SignInButtonSignsInThenLeaderboardShowsTheLeaderboards()
	{
		PlayGameServices.RefuseSignIn = true;
		Menu();
		// Sign-in is refused at start, then the button signs in once refusal is lifted.
		PlayGameServices.RefuseSignIn = false;
		Do("click Sign in to Play Games", "wait 0.05");
		Assert.Contains("Play Games: signed in", Output);
		Do("click Leaderboard");
		Assert.Contains("Play Games: leaderboards", Output);
	}

	[Fact]
	public void M8_PromoIsShownUntilClosedAndThenNotAgain()
	{
		PromoBanner.XmlPath = "example/promo.xml";
		Menu();
		Assert.Equal(2, Shown.Controls.Count);
		// Two controls are drawn while the promo covers the menu; control 0 dismisses it and
		// stores show_hash_9.
		Do("click 0", "wait 0.05");
		Assert.Equal("space-2", PlayerPrefs.GetString("show_hash_9", string.Empty));
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
	}

	[Fact]
	public void M8_AGameWithANewHashIsShownAndATapOpensItsUrl()
	{
		PromoBanner.XmlPath = "example/promo.xml";
		// With show_hash_9 already stored, another game is offered; control 1 opens its store link
		// and stores show_hash_5.
		PlayerPrefs.SetString("show_hash_9", "space-2");
		Menu();
		Do("click 1", "wait 0.05");
		Assert.Contains("OpenURL: market://details?id=example.pizza", Output);
		Assert.Equal("pizza-1", PlayerPrefs.GetString("show_hash_5", string.Empty));
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
	}

	[Theory]
	[InlineData("<root><games>")]
	[InlineData("<root><games><game id='5' name='A'><android><show_hash>a</show_hash><img_landscape>missing.png</img_landscape><img_portrait>missing.png</img_portrait></android></game></games></root>")]
	public void M8_ABrokenListOrImageLeavesTheMenuUsable(string list)
	{
		// Unparsable XML, or a game whose images are missing, prints an error but leaves the menu
		// usable.
		File.WriteAllText(PromoBanner.XmlPath, list);
		Menu();
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
		Assert.Contains("Error:", Output);
	}

	[Fact]
	public void M9_MoreGamesListsTheOtherGamesAndOpensTheirStoreLinks()
	{
		PromoBanner.XmlPath = "example/promo.xml";
		PlayerPrefsFile.SetInt("noad", 1);
		Menu();
		Do("click MoreGames");
		// The list loads over several frames, so up to 100 short waits pass before the check;
		// labels ending in % are left out of it.
		for (int i = 0; i < 100 && !Shown.Labels.Contains("Space Baker"); i++) {
			Do("wait 0.02");
		}
		Assert.Equal(new[] { "Pizza Tapper", "Hidden Farm", "Space Baker" }, Shown.Labels.Where(l => !l.EndsWith("%")));
		Do("click " + After("Pizza Tapper"));
		Assert.Contains("OpenURL: market://details?id=example.pizza", Output);
		Do("key escape", "wait 0.05");
		Assert.Contains("New game", Shown.Controls.Select(c => c.Text));
	}

	[Fact]
	public void M10_EscapeInTheMenuEndsTheProgram()
	{
		Menu();
		// Escape in the plain menu stops the host, unlike escape over the new game question.
		Do("key escape");
		Assert.True(Host.Stopped);
	}
}
