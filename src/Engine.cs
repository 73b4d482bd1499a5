/*
 * Holds and advances the state of an idle tapping game: nine buildings with prices and per-second
 * output, upgrades grouped into tap, ultimate, release and doubling lists, and running score
 * totals. Init must run first; it builds the catalogue, restores counts, totals, statuses and
 * timers from PlayerPrefsFile, opens upgrades whose terms are met and computes each building's
 * output. Tick then adds score for each elapsed interval and recomputes the per-tap value, while
 * Tap, BuyItem, BuyUpgrade and UltimateProc change state and recalculate the buildings they touch.
 * Save writes everything back only when needSave is set, and Achieve must be assigned before any
 * method that reports to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

public class Engine
{
    /// <summary>
    /// Cap on any single building's count, enforced on load in Init, on purchase in BuyItem and
    /// when UltimateProc adds buildings.
    /// </summary>
    public const ulong MAX_BUILDING_COUNT = 600;
    public List<BuildingClass> Buildings;
    public double Score;
    public double TotalScore;
    public Achievements Achieve;
    public Dictionary<int, Upgrade> AllUpgrades;
    public double TapsCounter = 0;
    public double ScorePerTap = 0;
    public double ScorePerSecond = 0;
    /// <summary>
    /// Rounds log10 of TotalScore times 100 to a whole number, so TotalScore 1000 gives 300 and
    /// 1,000,000 gives 600; zero is special-cased because log10(0) is negative infinity.
    /// </summary>
    public long CookieScore
    {
        get
        {
            if (TotalScore == 0) return 0;
            return Convert.ToInt64(Math.Log10(TotalScore)*100);
        }
    }
    /// <summary>
    /// Set by UltimateProc and read in Tick only while the building 6 ultimate is purchased: true
    /// adds 0.01% of TotalScore to the per-second rate, false halves it.
    /// </summary>
    public bool Ultimate6Boost = false;
    public double TappedScore;
    /// <summary>
    /// Sum of all building counts, recomputed on every read; Buildings must already be built by
    /// Init.
    /// </summary>
    public ulong BuildingsSumm
    {
        get
        {
            ulong result = 0;
            foreach (var item in Buildings)
            {
                result += item.Count;
            }
            return result;
        }
    }
    /// <summary>
    /// Display strings rebuilt by Tick: minutes and seconds left on the building 0 ultimate, and
    /// the remaining premium time, which is empty once premium has run out.
    /// </summary>
    public string Ultimate0Elapsed;
    public string PremiumElapsed;
    public bool IsPremiumActive = false;
    /// <summary>
    /// Wall-clock end of the timed building 0 ultimate; Save stores the seconds left, and Init adds
    /// them back to the current time.
    /// </summary>
    DateTime Ultimate0EndTime;
    /// <summary>
    /// Remaining premium seconds: Tick lowers it by each delta, and AddPremiumTime extends it.
    /// </summary>
    double PremTimeElapsed = 0;
    public Engine()
    {
    }
    /// <summary>
    /// The ultimate and release lists are indexed by building id throughout this class, so entry N
    /// of each must belong to building N.
    /// </summary>
    List<Upgrade> tapUpgrades;
    List<Upgrade> ultimateUpgrades;
    List<Upgrade> releaseUpgrades;
    List<Upgrade> twiceUpgrades;
    /// <summary>
    /// Neither Tick nor Tap sets the save flag, so score gained only through them is written once a
    /// caller asks here or another action sets the flag.
    /// </summary>
    public void NeedSave()
    {
        needSave = true;
    }
    bool needSave = false;
    /// <summary>
    /// Rebuilds the building and upgrade catalogue and overwrites all state with saved values; the
    /// order matters, because statuses must be loaded before upgrades are checked and output is
    /// computed.
    /// </summary>
    public void Init()
    {
        Buildings = new List<BuildingClass>{
            new BuildingClass ("building_0",15,1d),
            new BuildingClass ("building_1",100,5d),
            new BuildingClass ("building_2",500,20d),
            new BuildingClass ("building_3",3000,100d),
            new BuildingClass ("building_4",10000,400d),
            new BuildingClass ("building_5",40000,1000d),
            new BuildingClass ("building_6",200000,4000d),
            new BuildingClass ("building_7",1666666,50000d),
            new BuildingClass ("building_8",123456789,1000000d),
        };
        // The tap count uses Parse and throws on an unreadable value, while the three scores below
        // use TryParse and fall back to 0.
        TapsCounter = double.Parse(PlayerPrefsFile.GetString("score_taps", "0"));
        double.TryParse(PlayerPrefsFile.GetString("score", "0"),out Score);
        double.TryParse(PlayerPrefsFile.GetString("total_score", "0"), out TotalScore);
        double.TryParse(PlayerPrefsFile.GetString("tapped_score", "0"), out TappedScore);
        // Saved value is the seconds still left, so the timer resumes from load time rather than
        // from when it was saved; a saved 0 puts the end at the current time.
        Ultimate0EndTime = DateTime.Now.AddSeconds(double.Parse(PlayerPrefsFile.GetString("ult_0_time", "0")));
        PremTimeElapsed = double.Parse(PlayerPrefsFile.GetString("prem_time", "0"));
        for (int i = 0; i < Buildings.Count; i++)
        {
            Buildings[i].Id = i;
            // Ids are set to list positions, which CalcBuildingSPS and the ultimate lookups rely
            // on; over-cap counts from storage are pulled down to 600.
            Buildings[i].Count = ulong.Parse(PlayerPrefsFile.GetString("building_"+i, "0"));
            if (Buildings[i].Count > MAX_BUILDING_COUNT) Buildings[i].Count = MAX_BUILDING_COUNT;
            Buildings[i].TotalEarned = double.Parse(PlayerPrefsFile.GetString("earned_" + i, "0"));
            // The price depends only on base price and count, so it can be computed before any
            // upgrades are attached.
            CalcTotalCost(Buildings[i]);
        }
        this.tapUpgrades = new List<Upgrade>()
        {
            new Upgrade(2,5000, 0).CalcTerms(new int[][]{ new int[] { 0, 40 }}),
            new Upgrade(3,100000, 0).CalcTerms(new int[][]{ new int[] { 0, 60 }}),
            new Upgrade(4,5000000, 0).CalcTerms(new int[][]{ new int[] { 0, 80 }}),
        };
        // Building-linked upgrades whose purchase changes building output or triggers the random
        // effects in UltimateProc.
        this.ultimateUpgrades = new List<Upgrade>()
        {  
            new Upgrade(5,150000000,0).CalcTerms(new int[][]{ new int[] { 0, 100 }}),
            new Upgrade(11,1000000000,1).CalcTerms(new int[][]{ new int[] { 1, 100 }}),
            new Upgrade(17,5000000000,2).CalcTerms(new int[][]{ new int[] { 2, 100 }}),
            new Upgrade(23,35000000000,3).CalcTerms(new int[][]{ new int[] { 3, 100 }}),
            new Upgrade(29,100000000000,4).CalcTerms(new int[][]{ new int[] { 4, 100 }}),
            new Upgrade(35,200000000000,5).CalcTerms(new int[][]{ new int[] { 5, 100 }}),
            new Upgrade(41,500000000000,6).CalcTerms(new int[][]{ new int[] { 6, 100 }}),
            new Upgrade(47,1000000000000,7).CalcTerms(new int[][]{ new int[] { 7, 100 }}),
            new Upgrade(53,100000000000000,8).CalcTerms(new int[][]{ new int[] { 8, 100 }}),
        };
        // Companion to each ultimate: buying one reopens the other, so buying the release returns
        // its ultimate to Opened and switches the effect off.
        this.releaseUpgrades = new List<Upgrade>()
        {
            new Upgrade(6,300000000,0).CalcTerms(new int[][]{ new int[] { 0, 100 }}),
            new Upgrade(12,2500000000,1).CalcTerms(new int[][]{ new int[] { 1, 100 }}),
            new Upgrade(18,15000000000,2).CalcTerms(new int[][]{ new int[] { 2, 100 }}),
            new Upgrade(24,75000000000,3).CalcTerms(new int[][]{ new int[] { 3, 100 }}),
            new Upgrade(30,200000000000,4).CalcTerms(new int[][]{ new int[] { 4, 100 }}),
            new Upgrade(36,300000000000,5).CalcTerms(new int[][]{ new int[] { 5, 100 }}),
            new Upgrade(42,1000000000000,6).CalcTerms(new int[][]{ new int[] { 6, 100 }}),
            new Upgrade(48,1500000000000,7).CalcTerms(new int[][]{ new int[] { 7, 100 }}),
            new Upgrade(54,100000000000000,8).CalcTerms(new int[][]{ new int[] { 8, 100 }}),
        };
        // Each purchased entry doubles the output of the building whose Upgrades list holds it, as
        // CalcBuildingSPS counts them.
        this.twiceUpgrades = new List<Upgrade>()
        {
            new Upgrade(7,15000,1).CalcTerms(new int[][]{ new int[] { 1, 20}}),
            new Upgrade(8,200000,1).CalcTerms(new int[][]{ new int[] { 1, 40}, new int[] {2,1} }),
            new Upgrade(9,4000000,1).CalcTerms(new int[][]{ new int[] { 1, 60}, new int[] {3,1} }),
            new Upgrade(10,75000000,1).CalcTerms(new int[][]{ new int[] { 1, 80},new int[] {4,1} }),
            new Upgrade(13,75000,2).CalcTerms(new int[][]{ new int[] { 2, 20}}),
            new Upgrade(14,1250000,2).CalcTerms(new int[][]{ new int[] { 2, 40},new int[] {3,1} }),
            new Upgrade(15,20000000,2).CalcTerms(new int[][]{ new int[] { 2, 60},new int[] {4,1} }),
            new Upgrade(16,350000000,2).CalcTerms(new int[][]{ new int[] { 2, 80},new int[] {5,1} }),
            new Upgrade(19,500000,3).CalcTerms(new int[][]{ new int[] { 3, 20}}),
            new Upgrade(20,7500000,3).CalcTerms(new int[][]{ new int[] { 3, 40},new int[] {4,1} }),
            new Upgrade(21,100000000,3).CalcTerms(new int[][]{ new int[] { 3, 60},new int[] {5,1} }),
            new Upgrade(22,2000000000,3).CalcTerms(new int[][]{ new int[] { 3, 80},new int[] {6,1} }),
            new Upgrade(25,1500000,4).CalcTerms(new int[][]{ new int[] { 4, 20}}),
            new Upgrade(26,25000000,4).CalcTerms(new int[][]{ new int[] { 4, 40},new int[] {5,1} }),
            new Upgrade(27,400000000,4).CalcTerms(new int[][]{ new int[] { 4, 60},new int[] {6,1} }),
            new Upgrade(28,750000000,4).CalcTerms(new int[][]{ new int[] { 4, 80},new int[] {7,1} }),
            new Upgrade(31,6000000,5).CalcTerms(new int[][]{ new int[] { 5, 20}}),
            new Upgrade(32,100000000,5).CalcTerms(new int[][]{ new int[] { 5, 40},new int[] {6,1} }),
            new Upgrade(33,1500000000,5).CalcTerms(new int[][]{ new int[] { 5, 60},new int[] {7,1} }),
            new Upgrade(34,25000000000,5).CalcTerms(new int[][]{ new int[] { 5, 80},new int[] {8,1} }),
            new Upgrade(37,35000000,6).CalcTerms(new int[][]{ new int[] { 6, 20}}),
            new Upgrade(38,500000000,6).CalcTerms(new int[][]{ new int[] { 6, 40},new int[] {7,1} }),
            new Upgrade(39,10000000000,6).CalcTerms(new int[][]{ new int[] { 6, 60},new int[] {8,1} }),
            new Upgrade(40,150000000000,6).CalcTerms(new int[][]{ new int[] { 6, 80},new int[] {1,100} }),
            new Upgrade(43,35000000,7).CalcTerms(new int[][]{ new int[] { 7, 20}}),
            new Upgrade(44,5000000000,7).CalcTerms(new int[][]{ new int[] { 7, 40},new int[] {8,1} }),
            new Upgrade(45,75000000000,7).CalcTerms(new int[][]{ new int[] { 7, 60},new int[] {5,100} }),
            new Upgrade(46,500000000000,7).CalcTerms(new int[][]{ new int[] { 7, 80},new int[] {6,100} }),
            new Upgrade(49,20000000000,8).CalcTerms(new int[][]{ new int[] { 8, 20}}),
            new Upgrade(50,100000000000,8).CalcTerms(new int[][]{ new int[] { 8, 40},new int[] {1,100} }),
            new Upgrade(51,500000000000,8).CalcTerms(new int[][]{ new int[] { 8, 60},new int[] {3,100} }),
            new Upgrade(52,1000000000000,8).CalcTerms(new int[][]{ new int[] { 8, 80},new int[] {4,100} }),
        };
        // Upgrade 1 belongs to none of the four lists; when purchased, Tick adds 1 to the base
        // rate and sets the base tap value to building 0's output. Add throws on a repeated id, so
        // ids across all lists must be unique.
        this.AllUpgrades = new Dictionary<int, Upgrade>()
        {
            {1,new Upgrade(1,500, 0).CalcTerms(new int[][]{ new int[] { 0, 20 }})}
        };
        this.tapUpgrades.ForEach(o => this.AllUpgrades.Add(o.Id, o));
        this.ultimateUpgrades.ForEach(o => this.AllUpgrades.Add(o.Id, o));
        this.releaseUpgrades.ForEach(o => this.AllUpgrades.Add(o.Id, o));
        this.twiceUpgrades.ForEach(o => this.AllUpgrades.Add(o.Id, o));
       
        // Each saved status is restored, defaulting to Closed, and every upgrade is attached to
        // the Upgrades list of the building at its ApplyToBuildingId.
        foreach (var upgrade in this.AllUpgrades)
        {
            upgrade.Value.Status = (UpgradeStatus)PlayerPrefsFile.GetInt("upgrade_" + upgrade.Key, (int)UpgradeStatus.Closed);
            this.Buildings[upgrade.Value.ApplyToBuildingId].Upgrades.Add(upgrade.Value);
        }
        // Opens upgrades whose building-count terms are now met after loading; the output
        // calculation below reads only Purchased statuses, so it is not affected by this step.
        CheckAllUpgrades();
        foreach (var item in Buildings)
        {
            // Orders each building's upgrades by the count threshold of their first term.
            item.Upgrades = item.Upgrades.OrderBy(o => o.Terms[0].Value).ToList();
            CalcBuildingSPS(item);
        }
    }
    /// <summary>
    /// A negative balance is reset first so the added bonus duration is not reduced by it.
    /// </summary>
    public void AddPremiumTime()
    {
        if(PremTimeElapsed <0)
        {
            PremTimeElapsed = 0;
        }
        PremTimeElapsed += Settings.GOLD_BONUS_DURATION;
    }
    /// <summary>
    /// With rewrite false only the score, rate and tapped totals are checked; rewrite true also
    /// re-checks every building and the total count. The flag is cleared again afterwards so later
    /// checks run in normal mode.
    /// </summary>
    public void CheckAchievements(bool rewrite = false)
    {
        Achieve.RewriteAchievements = rewrite;
        Achieve.CheckTotalScoreCount(TotalScore);
        Achieve.CheckSPS(ScorePerSecond);
        Achieve.CheckTotalTapped(TappedScore);
        if(rewrite)
        {
            foreach (var item in Buildings)
            {
                Achieve.CheckBuildings(Buildings.IndexOf(item), item.Count);
            }
            Achieve.CheckBuildingsCount(this.BuildingsSumm);
        }
        Achieve.RewriteAchievements = false;
    }
    /// <summary>
    /// Applies one random event for each purchased ultimate, then rechecks upgrades and saves;
    /// Random.Range on ints returns 0 to 99 here, so "value &lt; 20" is a 20% chance.
    /// </summary>
    public void UltimateProc()
    {
        foreach (var item in ultimateUpgrades)
        {
            if (item.Status != UpgradeStatus.Purchased)
                continue;
            var value = UnityEngine.Random.Range(0, 100);
            // Once the building 8 ultimate is purchased, the method returns at the first purchased
            // ultimate, before any effect and before the recheck and save at the end.
            if (this.ultimateUpgrades[8].Status == UpgradeStatus.Purchased)
            {
                return;
            }
            // 20% chance to lose one building 1; at zero the ultimate and its release are both
            // closed, so the player loses the effect.
            if (item.ApplyToBuildingId == 1)
            {
                if (value < 20)
                {
                    if (this.Buildings[item.ApplyToBuildingId].Count > 0)
                        this.Buildings[item.ApplyToBuildingId].Count -= 1;
                    if (this.Buildings[item.ApplyToBuildingId].Count == 0)
                    {
                        item.Status = UpgradeStatus.Closed;
                        this.releaseUpgrades[item.ApplyToBuildingId].Status = UpgradeStatus.Closed;
                    }
                }
            }
            if (item.ApplyToBuildingId == 2)
            {
                // Adds two of building 2 up to the cap, then removes one from a random building,
                // which may be building 2 itself.
                this.Buildings[item.ApplyToBuildingId].Count += 2;
                if (this.Buildings[item.ApplyToBuildingId].Count > MAX_BUILDING_COUNT)
                    this.Buildings[item.ApplyToBuildingId].Count = MAX_BUILDING_COUNT;
                var randomId = UnityEngine.Random.Range(0, this.Buildings.Count);
                if (this.Buildings[randomId].Count > 0)
                    this.Buildings[randomId].Count--;
                CalcBuildingSPS(this.Buildings[randomId]);
                CalcTotalCost(this.Buildings[randomId]);
            }
            if (item.ApplyToBuildingId == 3)
            {
                // Integer division: 120 of building 3 removes 2 of building 2, and fewer than 50
                // removes none; the count floors at zero.
                var removal = this.Buildings[item.ApplyToBuildingId].Count / 50;
                if (this.Buildings[2].Count >= removal)
                    this.Buildings[2].Count -= removal;
                else this.Buildings[2].Count = 0;
                CalcBuildingSPS(this.Buildings[2]);
                CalcTotalCost(this.Buildings[2]);
            }
            if (item.ApplyToBuildingId == 4)
            {
                if (value < 5)
                {
                    // 5% chance to set the score to 0.5.
                    this.Score = 0.5d;
                }
            }
            if (item.ApplyToBuildingId == 5)
            {
                if (value < 10)
                {
                    if (this.Buildings[item.ApplyToBuildingId].Count > 0)
                        this.Buildings[item.ApplyToBuildingId].Count -= 1;
                    if (this.Buildings[item.ApplyToBuildingId].Count == 0)
                    {
                        item.Status = UpgradeStatus.Closed;
                        this.releaseUpgrades[item.ApplyToBuildingId].Status = UpgradeStatus.Closed;
                    }
                }
            }
            if (item.ApplyToBuildingId == 6)
            {
                // Values 11 to 99 turn the boost on, so it is on 89 times in 100.
                Ultimate6Boost = value > 10;
            }
            if (item.ApplyToBuildingId == 7)
            {
                if (value < 10)
                    this.Score = SafeDouble.Mul(this.Score, 0.5d);
            }
            // Every purchased ultimate's building is recalculated and reported, even when its
            // random roll changed nothing.
            CalcBuildingSPS(this.Buildings[item.ApplyToBuildingId]);
            CalcTotalCost(this.Buildings[item.ApplyToBuildingId]);
            Achieve.CheckBuildings(Buildings.IndexOf(this.Buildings[item.ApplyToBuildingId]), this.Buildings[item.ApplyToBuildingId].Count);
        }
        CheckAllUpgrades();
        Achieve.CheckBuildingsCount(this.BuildingsSumm);
        this.needSave = true;
        Save();
    }
    /// <summary>
    /// Both overloads index by building id, so ids outside 0 to 8 throw.
    /// </summary>
    public bool IsUltimateActive(BuildingClass item)
    {
        return this.ultimateUpgrades[item.Id].Status == UpgradeStatus.Purchased;
    }
    public bool IsUltimateActive(int buildingsId)
    {
        return this.ultimateUpgrades[buildingsId].Status == UpgradeStatus.Purchased;
    }
    public bool IsReleaseUpgrade(Upgrade up)
    {
        return this.releaseUpgrades.Contains(up);
    }
    public Upgrade GetUltimateByBuildingId(int id)
    {
        return this.ultimateUpgrades[id];
    }
    private void CheckAllUpgrades()
    {
        foreach (var item in this.AllUpgrades.Values)
        {
            CheckUpgrade(item);
        }
    }
    private void CheckBuildingUpgrade(BuildingClass item)
    {
        foreach (var itemUp in item.Upgrades)
        {
            CheckUpgrade(itemUp);
        }
    }
    /// <summary>
    /// Moves an upgrade to Opened when every term is met, comparing Buildings[Key].Count with Value
    /// for each term; unmet terms leave the status unchanged, so an Opened upgrade is never closed
    /// here.
    /// </summary>
    private void CheckUpgrade(Upgrade up)
    {
        if (up.Status == UpgradeStatus.Purchased)
            return;
        // Release upgrades are never opened by building counts; only ultimate purchases in
        // BuyUpgrade open them.
        if (this.releaseUpgrades.Contains(up))
            return;
        bool termsMet = true;
        foreach (var item in up.Terms)
        {
            if (this.Buildings[item.Key].Count < (ulong)item.Value)
            {
                termsMet = false;
            }
        }
        if (termsMet)
        {
            up.Status = UpgradeStatus.Opened;
        }
        // An ultimate that is open but not bought forces its release closed, which also resets a
        // purchased release once buying it has reopened the ultimate.
        if (this.ultimateUpgrades.Contains(up))
        {
            if (up.Status == UpgradeStatus.Opened)
            {
                this.releaseUpgrades[up.ApplyToBuildingId].Status = UpgradeStatus.Closed;
            }
            if (up.Status == UpgradeStatus.Purchased)
            {
                this.releaseUpgrades[up.ApplyToBuildingId].Status = UpgradeStatus.Opened;
            }
        }
    }
    /// <summary>
    /// Does nothing unless needSave is set; the flag is cleared only after the file is written.
    /// </summary>
    public void Save()
    {
        if (!this.needSave)
            return;
        for (int i = 0; i < Buildings.Count; i++)
        {
            PlayerPrefsFile.SetString("building_"+i, Buildings[i].Count.ToString());
            PlayerPrefsFile.SetString("earned_"+i, Buildings[i].TotalEarned.ToString());
        }
        // The "r" format writes a round-trip string so the double parses back to the same value in
        // Init.
        PlayerPrefsFile.SetString("score", Score.ToString("r"));
        PlayerPrefsFile.SetString("score_taps", TapsCounter.ToString("r"));
        PlayerPrefsFile.SetString("total_score", TotalScore.ToString("r"));
        PlayerPrefsFile.SetString("tapped_score", TappedScore.ToString("r"));
        foreach (var upgrade in this.AllUpgrades)
        {
            PlayerPrefsFile.SetInt("upgrade_" + upgrade.Key, (int)upgrade.Value.Status);
        }
        // Only a running building 0 ultimate keeps its remaining seconds; otherwise 0 is stored,
        // which Init turns into an end time equal to load time.
        if(this.ultimateUpgrades[0].Status == UpgradeStatus.Purchased)
        {
            PlayerPrefsFile.SetString("ult_0_time", (this.Ultimate0EndTime - DateTime.Now).TotalSeconds.ToString());
        }
        else
        {
            PlayerPrefsFile.SetString("ult_0_time", "0");
        }
        if (PremTimeElapsed > 0)
        {
            PlayerPrefsFile.SetString("prem_time", PremTimeElapsed.ToString());
        }
        else
        {
            PlayerPrefsFile.SetString("prem_time", "0");
        }
        PlayerPrefsFile.Save();
        this.needSave = false;
    }
    /// <summary>
    /// Advances timers and score by deltaSec, rebuilds the per-second and per-tap values, and
    /// expires the timed building 0 ultimate. Any exception is logged and the rest of that tick is
    /// skipped.
    /// </summary>
    public void Tick(float deltaSec)
    {
        try
        {
            var countTime = this.Ultimate0EndTime - DateTime.Now;
            // Shows only the minutes and seconds fields of the TimeSpan, which is enough for the
            // 600-second timer.
            Ultimate0Elapsed = string.Format("{0}:{1:00}", countTime.Minutes, countTime.Seconds);
            PremTimeElapsed -= deltaSec;
            if (PremTimeElapsed > 0)
            {
                IsPremiumActive = true;
                // Truncates the remaining premium seconds to whole seconds, so 3725.8 shows as
                // 1:02:05.
                countTime = new TimeSpan(0,0,(int)PremTimeElapsed);
                // The hours field is shown from one hour up; below that the display is minutes
                // and seconds.
                if (countTime.TotalHours >= 1)
                {
                    PremiumElapsed = string.Format("{0}:{1:00}:{2:00}", (int)countTime.TotalHours, countTime.Minutes, countTime.Seconds);
                }
                else
                {
                    PremiumElapsed = string.Format("{0}:{1:00}", countTime.Minutes, countTime.Seconds);
                }
            }
            else
            {
                PremTimeElapsed = 0;
                PremiumElapsed = string.Empty;
                IsPremiumActive = false;
            }
            // Base rate: 1 if upgrade 1 is purchased, plus each building's CurrentSPS. TotalEarned
            // uses the raw building rate, before the multipliers below.
            double timeScorePerSecond = 0d;
            if (this.AllUpgrades[1].Status == UpgradeStatus.Purchased)
                timeScorePerSecond = 1;
            foreach (var item in this.Buildings)
            {
                IsItemHaveUpgrade(item);
                timeScorePerSecond += item.CurrentSPS;
                item.TotalEarned += item.CurrentSPS * deltaSec;
            }
            // Multipliers apply in order: the building 6 ultimate boost or halving, then ×1.1,
            // ×1.2 and ×10 for premium. A base of 100 with the boost off, the building 4 ultimate
            // and premium gives 50, then 55, then 550.
            if (this.ultimateUpgrades[6].Status == UpgradeStatus.Purchased)
            {
                if (Ultimate6Boost)
                {
                    timeScorePerSecond = SafeDouble.Summ(timeScorePerSecond, TotalScore * 0.0001);
                }
                else
                    timeScorePerSecond *= 0.5;
            }
            if (this.ultimateUpgrades[4].Status == UpgradeStatus.Purchased)
            {
                timeScorePerSecond *= 1.1;
            }
            if (this.ultimateUpgrades[7].Status == UpgradeStatus.Purchased)
            {
                timeScorePerSecond *= 1.2;
            }
            if (IsPremiumActive)
            {
                timeScorePerSecond *= 10;
            }
            // The building 8 ultimate stops passive income entirely, but timeScorePerSecond is
            // still used for the tap bonus below.
            if (this.ultimateUpgrades[8].Status == UpgradeStatus.Purchased)
            {
                ScorePerSecond = 0d;
            }
            else
                ScorePerSecond = timeScorePerSecond;
            Score = SafeDouble.Summ(Score, SafeDouble.Mul(ScorePerSecond, deltaSec));
            TotalScore = SafeDouble.Summ(TotalScore, SafeDouble.Mul(ScorePerSecond, deltaSec));
            // ScorePerTap is rebuilt from scratch each tick, so Tap uses the value from the last
            // Tick.
            ScorePerTap = 1;
            if (this.AllUpgrades[1].Status == UpgradeStatus.Purchased)
                ScorePerTap = this.Buildings[0].CurrentSPS;
            // Bonus fractions of the per-second rate added to each tap: 0.03 per purchased tap
            // upgrade in building 0's list, plus 0.3, 0.1 and 1 for the ultimates of buildings 0,
            // 4 and 8. Two tap upgrades and the building 0 ultimate at a rate of 1000 add 0.36 ×
            // 1000 = 360 per tap.
            double tapBonus = 0;
            foreach (var item in this.Buildings[0].Upgrades)
            {
                if (item.Status != UpgradeStatus.Purchased)
                    continue;
                if (this.tapUpgrades.Contains(item))
                {
                    tapBonus += 0.03;
                }
            }
            if (this.ultimateUpgrades[0].Status == UpgradeStatus.Purchased)
            {
                tapBonus += 0.3;
            }
            if (this.ultimateUpgrades[4].Status == UpgradeStatus.Purchased)
            {
                tapBonus += 0.1;
            }
            if (this.ultimateUpgrades[8].Status == UpgradeStatus.Purchased)
            {
                tapBonus += 1;
            }
            ScorePerTap = SafeDouble.Summ(ScorePerTap, SafeDouble.Mul(tapBonus,timeScorePerSecond));
            // When the 600-second ultimate expires it costs 10% of building 0, truncated: 45
            // becomes 41. The ultimate returns to Opened and its release closes.
            if (this.ultimateUpgrades[0].Status == UpgradeStatus.Purchased)
            {
                if (this.Ultimate0EndTime < DateTime.Now)
                {
                    var decrease = (ulong)(0.1 * this.Buildings[0].Count);
                    if (this.Buildings[0].Count >= decrease)
                    {
                        this.Buildings[0].Count -= decrease;
                    }
                    CalcBuildingSPS(this.Buildings[0]);
                    CalcTotalCost(this.Buildings[0]);
                    this.ultimateUpgrades[0].Status = UpgradeStatus.Opened;
                    this.releaseUpgrades[0].Status = UpgradeStatus.Closed;
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogWarning(e.StackTrace);
        }
    }
    public void Update()
    {
        
    }
    /// <summary>
    /// Adds the current ScorePerTap to the spendable, lifetime and tapped totals.
    /// </summary>
    public void Tap()
    {
        TapsCounter ++;
        Score = SafeDouble.Summ(Score, ScorePerTap);
        TotalScore = SafeDouble.Summ( TotalScore, ScorePerTap);
        TappedScore = SafeDouble.Summ(TappedScore, ScorePerTap);
    }
    /// <summary>
    /// Only the count cap is checked here; CurrentPrice is subtracted from Score without comparing
    /// it to the balance.
    /// </summary>
    public void BuyItem(BuildingClass item)
    {
        if (item.Count + 1 > MAX_BUILDING_COUNT)
            return;
        Score -= item.CurrentPrice;
        item.Count ++;
        CheckAllUpgrades();
        CalcBuildingSPS(item);
        // The price is recalculated after the increment, so CurrentPrice becomes the cost of the
        // next unit.
        CalcTotalCost(item);
        Achieve.CheckBuildings(Buildings.IndexOf(item), item.Count);
        Achieve.CheckBuildingsCount(BuildingsSumm);
        needSave = true;
    }
    /// <summary>
    /// Output is count × base rate × 2 for each purchased doubling upgrade in the building's list,
    /// times a fixed factor when the ultimate for buildings 1, 2, 3 or 5 is purchased. For example,
    /// ten of building 1 at base 5 with two doublings and its ultimate give 10 × 5 × 4 × 500 =
    /// 100000.
    /// </summary>
    private void CalcBuildingSPS(BuildingClass item)
    {
        var twiceIncrease = 1d;
        foreach (var up in item.Upgrades)
        {
            if (up.Status != UpgradeStatus.Purchased)
                continue;
            if (this.twiceUpgrades.Contains(up))
            {
                twiceIncrease *= 2d;
            }
        }
        if(item.Id == 1 && this.ultimateUpgrades[1].Status == UpgradeStatus.Purchased)
        {
            twiceIncrease *= 500;
        }
        if (item.Id == 2 && this.ultimateUpgrades[2].Status == UpgradeStatus.Purchased)
        {
            twiceIncrease *= 100;
        }
        if (item.Id == 3 && this.ultimateUpgrades[3].Status == UpgradeStatus.Purchased)
        {
            twiceIncrease *= 50;
        }
        if (item.Id == 5 && this.ultimateUpgrades[5].Status == UpgradeStatus.Purchased)
        {
            twiceIncrease *= 200;
        }
        item.CurrentSPS = item.Count * item.ScorePerSecondBase * twiceIncrease;
    }
    /// <summary>
    /// Requires the price to be affordable and the status Opened; anything else returns without
    /// change.
    /// </summary>
    public void BuyUpgrade(Upgrade up)
    {
        if (up.Price > Score)
            return;
        if (up.Status != UpgradeStatus.Opened)
            return;
        Score -= up.Price;
        up.Status = UpgradeStatus.Purchased;
        // Buying a release reopens its ultimate, and buying an ultimate opens its release, so the
        // two alternate.
        if (this.releaseUpgrades.Contains(up))
        {
            this.ultimateUpgrades[up.ApplyToBuildingId].Status = UpgradeStatus.Opened;
        }
        if (this.ultimateUpgrades.Contains(up))
        {
            this.releaseUpgrades[up.ApplyToBuildingId].Status = UpgradeStatus.Opened;
            if(up.ApplyToBuildingId == 0)
            {
                // Starts the 600-second timer that Tick checks to expire the building 0 ultimate.
                Ultimate0EndTime = DateTime.Now.AddSeconds(600);//10 min
            }
        }
        CalcBuildingSPS(this.Buildings[up.ApplyToBuildingId]);
        needSave = true;
    }
    /// <summary>
    /// Both prices grow exponentially with count: CurrentPrice is base × e^(count × k), the next
    /// unit's price; for building 0 at count 5 this is 15 × e^0.6976, about 30.1. TotalCost sums
    /// the same formula for counts 0 to count − 1, the price of each unit owned.
    /// </summary>
    private void CalcTotalCost(BuildingClass item)
    {
        double basePrice = item.BasePrice;
        double curCount = item.Count;
        const double formulaVar = 0.13952147684;
        item.CurrentPrice = basePrice * Math.Exp(curCount * formulaVar);
        double total = 0;
        for (ulong i = 0; i < item.Count; i++)
        {
            total += basePrice * Math.Exp(i * formulaVar);
        }
        item.TotalCost = total;
    }
    /// <summary>
    /// Flags a building when some Opened upgrade on it, other than an ultimate or release, is
    /// affordable at the current Score; otherwise the flag is cleared.
    /// </summary>
    private void IsItemHaveUpgrade(BuildingClass item)
    {
        foreach (var up in item.Upgrades)
        {
            if (up.Status != UpgradeStatus.Opened)
                continue;
            if(up.Price<= Score && !this.ultimateUpgrades.Contains(up) && !this.releaseUpgrades.Contains(up)
                )
            {
                item.IsHaveUpgrade = true;
                return;
            }
        }
        item.IsHaveUpgrade = false;
    }
}
