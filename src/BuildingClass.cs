/*
 * Plain data record for one building type: base price and score rate, counters, totals, upgrades
 * and a screen rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingClass
{
    public int Id;
    public ulong Count;
    public string Name;
    public double ScorePerSecondBase;
    public double TotalEarned;
    public double TotalCost;
    public ulong BasePrice;
    public System.Collections.Generic.List<Upgrade> Upgrades;
    public double CurrentSPS;
    public bool IsHaveUpgrade;
    public Rect Position;
    public double CurrentPrice;

    /// <summary>
    /// Upgrades starts as an empty list, never null; every other field keeps its default value.
    /// </summary>
    public BuildingClass(string name, ulong price, double sps)
    {
        this.BasePrice = price;
        this.Name = name;
        this.ScorePerSecondBase = sps;
        this.Upgrades = new List<Upgrade>();
    }
}
