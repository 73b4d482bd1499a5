/*
 * An upgrade's id, price, target building id, status and list of integer pair conditions.
 */
using System.Collections.Generic;

public class Upgrade
{
    public int Id;
    public double Price;

    public List<KeyValuePair<int, int>> Terms;
    public int ApplyToBuildingId;
    public UpgradeStatus Status;

    public Upgrade(int id, double price, int parentIndex)
    {
        this.Id = id;
        this.Price = price;
        this.ApplyToBuildingId = parentIndex;
        Terms= new List<KeyValuePair<int, int>>();
    }

    public Upgrade CalcTerms(params int[][] terms)
    {
        // Each inner array gives its first two values as one pair; returning this allows chaining
        // after the constructor.
        foreach (int[] pair in terms)
        {
            this.Terms.Add(new KeyValuePair<int, int>(pair[0], pair[1]));
        }
        return this;
    }
}
