/*
 * Checks the game rules on an Engine driven directly, with no scene or frame: after Player's
 * reset, the constructor starts the plugins, initialises the engine and gives it its own
 * Achievements. Buy and hand-set scores let prices, upgrade states, multipliers and unlocks be
 * checked in exact numbers; the last tests cover PlayerPrefsFile, SafeDouble, number text and
 * locale fallback.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class RulesTests : Player
{
	Engine engine = new Engine();

	public RulesTests()
	{
		PluginManager.Init();
		engine.Init();
		engine.Achieve = new Achievements();
		engine.Achieve.Init();
	}

	/// <summary>
	/// Calls BuyItem once per unit on the building at that index.
	/// </summary>
	void Buy(int building, int count)
	{
		for (int i = 0; i < count; i++) {
			engine.BuyItem(engine.Buildings[building]);
		}
	}

	[Fact]
	public void PriceGrowsWithEachBuildingUpTo600()
	{
		BuildingClass pin = engine.Buildings[0];
		Assert.Equal(15, pin.CurrentPrice, 6);
		Buy(0, 2);
		// After n purchases the price is 15·e^(n·k), with k the constant in the assertion, and
		// TotalCost sums what was paid: 15 plus 15·e^k.
		Assert.Equal(15 * Math.Exp(2 * 0.13952147684), pin.CurrentPrice, 6);
		Assert.Equal(15 + 15 * Math.Exp(0.13952147684), pin.TotalCost, 6);
		// 602 purchases are tried in all, yet the count stops at 600.
		Buy(0, 600);
		Assert.Equal(600UL, pin.Count);
	}

	[Fact]
	public void UpgradeOpensOnlyWhenAllTermsAreMet()
	{
		Upgrade up = engine.AllUpgrades[8];
		// Forty of building 1 leave upgrade 8 closed until one of building 2 is added.
		Buy(1, 40);
		Assert.Equal(UpgradeStatus.Closed, up.Status);
		Buy(2, 1);
		Assert.Equal(UpgradeStatus.Opened, up.Status);
	}

	[Fact]
	public void BuyUpgradeRefusesAnUnaffordableOrClosedUpgrade()
	{
		Upgrade up = engine.AllUpgrades[7];
		engine.Score = 1e6;
		engine.BuyUpgrade(up);
		Assert.Equal(UpgradeStatus.Closed, up.Status);
		Buy(1, 20);
		// One short of the price leaves it opened; the exact price buys it and leaves 0.
		engine.Score = up.Price - 1;
		engine.BuyUpgrade(up);
		Assert.Equal(UpgradeStatus.Opened, up.Status);
		engine.Score = up.Price;
		engine.BuyUpgrade(up);
		Assert.Equal(UpgradeStatus.Purchased, up.Status);
		Assert.Equal(0, engine.Score);
	}

	[Fact]
	public void UltimateAndReleaseOpenEachOther()
	{
		Upgrade ultimate = engine.AllUpgrades[11], release = engine.AllUpgrades[12];
		Buy(1, 100);
		Assert.Equal(UpgradeStatus.Opened, ultimate.Status);
		Assert.Equal(UpgradeStatus.Closed, release.Status);
		engine.Score = 1e12;
		engine.BuyUpgrade(ultimate);
		Assert.Equal(UpgradeStatus.Opened, release.Status);
		// For 100 units, income becomes 500·100·5 = 250000; buying the release then reopens the
		// ultimate.
		Assert.Equal(500 * 100 * 5, engine.Buildings[1].CurrentSPS);
		engine.BuyUpgrade(release);
		Assert.Equal(UpgradeStatus.Opened, ultimate.Status);
	}

	[Fact]
	public void TickAppliesTheIncomeMultipliersInOrder()
	{
		Buy(1, 20);
		engine.Score = 1e6;
		engine.BuyUpgrade(engine.AllUpgrades[7]);
		engine.Tick(1);
		Assert.Equal(200, engine.ScorePerSecond, 6);
		engine.AllUpgrades[29].Status = UpgradeStatus.Purchased;
		engine.AllUpgrades[47].Status = UpgradeStatus.Purchased;
		engine.AddPremiumTime();
		double score = engine.Score;
		engine.Tick(0.5f);
		// The factors multiply the 200 per second: 200·1.1·1.2·10 = 2640, and a tick of half a
		// second adds half of that.
		Assert.Equal(200 * 1.1 * 1.2 * 10, engine.ScorePerSecond, 6);
		Assert.Equal(score + engine.ScorePerSecond * 0.5, engine.Score, 6);
	}

	[Fact]
	public void UltimateOnBuildingZeroRunsOutAndPremiumShowsHoursFromOneHour()
	{
		PlayerPrefsFile.SetString("building_0", "25");
		PlayerPrefsFile.SetString("prem_time", "3600.5");
		PlayerPrefsFile.SetInt("upgrade_5", (int)UpgradeStatus.Purchased);
		PlayerPrefsFile.SetInt("upgrade_6", (int)UpgradeStatus.Opened);
		PlayerPrefsFile.SetString("ult_0_time", "-1");
		engine.Init();
		// With upgrade 5 purchased and ult_0_time at -1, one 0.05 tick takes 25 pins to 23; income
		// and price follow the new count, upgrade 5 returns to opened and 6 closes.
		engine.Tick(0.05f);
		Assert.Equal(23UL, engine.Buildings[0].Count);
		Assert.Equal(23, engine.Buildings[0].CurrentSPS);
		Assert.Equal(15 * Math.Exp(23 * 0.13952147684), engine.Buildings[0].CurrentPrice, 6);
		Assert.Equal(UpgradeStatus.Opened, engine.AllUpgrades[5].Status);
		Assert.Equal(UpgradeStatus.Closed, engine.AllUpgrades[6].Status);
		// 3600.5 − 0.05 is still at least an hour, so hours are shown.
		Assert.Equal("1:00:00", engine.PremiumElapsed);
	}

	[Fact]
	public void AchievementsUnlockByTierAreSavedAndNoticedOnce()
	{
		var noticed = new List<int>();
		engine.Achieve.OpenAchievement += noticed.Add;
		engine.Achieve.CheckTotalScoreCount(1e6);
		// A second check of the same score notices nothing new; ids are stored, each followed by a
		// colon.
		engine.Achieve.CheckTotalScoreCount(1e6);
		Assert.Equal(new[] { 1, 2, 3, 4 }, noticed);
		Assert.Equal("1:2:3:4:", PlayerPrefsFile.GetString("achive_new", string.Empty));
		engine.Achieve.CheckBuildings(8, 600);
		Assert.Equal(new[] { 1, 2, 3, 4, 53, 54, 55, 56, 69 }, noticed);
	}

	[Fact]
	public void ProgressSurvivesAFreshLoadAndDeleteAllKeepsPurchases()
	{
		PlayerPrefsFile.SetString("score", "12.5");
		PlayerPrefsFile.SetInt("gold", 0);
		PlayerPrefsFile.SetInt("noad", 1);
		PlayerPrefsFile.SetInt("sharedV", 1);
		PlayerPrefsFile.Save();
		Reload();
		Assert.Equal("12.5", PlayerPrefsFile.GetString("score", "0"));
		// DeleteAll resets the run but keeps gold, noad and the shared flags; gold saved as 0
		// reads 1, and sharedT reads 0 rather than the default 5.
		PlayerPrefsFile.DeleteAll();
		Assert.Equal("0", PlayerPrefsFile.GetString("score", "0"));
		Assert.Equal(1, PlayerPrefsFile.GetInt("gold", 5));
		Assert.Equal(1, PlayerPrefsFile.GetInt("noad", 0));
		Assert.Equal(1, PlayerPrefsFile.GetInt("sharedV", 0));
		Assert.Equal(0, PlayerPrefsFile.GetInt("sharedT", 5));
	}

	[Fact]
	public void SafeDoubleSaturatesAtMaxValue()
	{
		// Overflowing sums and products stop at double.MaxValue instead of reaching infinity.
		Assert.Equal(double.MaxValue, SafeDouble.Summ(double.MaxValue, 1e300));
		Assert.Equal(double.MaxValue, SafeDouble.Mul(1e300, 1e300));
		Assert.Equal(6, SafeDouble.Mul(2, 3));
	}

	[Fact]
	public void NumbersAboveAMillionAreShortened()
	{
		L.Init("english");
		// One million is printed in full; larger values get two decimals and a word, or a power of
		// ten.
		Assert.Equal("1000000", GUIPlus.NumericalToHumanity(1e6));
		Assert.Equal("12.35 million", GUIPlus.NumericalToHumanity(12345678));
		Assert.Equal("1.00 * 10^48", GUIPlus.NumericalToHumanity(1e48));
	}

	[Fact]
	public void AnUnknownLocaleFallsBackToEnglishAndAMissingKeyShowsItself()
	{
		// An unknown locale falls back to english, and a missing key is shown wrapped in #.
		L.Init("klingon");
		Assert.Equal("english", L.Localization.CurrentLanguage);
		Assert.Equal(new[] { "english", "russian" }, L.Localization.Locales);
		Assert.Equal("#nothing#", L._("nothing"));
	}
}
