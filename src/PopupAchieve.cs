/*
 * Holds one achievement popup's indices, rectangle, shown flag and a lifetime that starts at 3.
 */
using UnityEngine;

public class PopupAchieve
{
	public float LifeTime;
	public int AchieveIndex;
	public int Index;
	public Rect Position;
	public bool Showed;

    public PopupAchieve(int achieveIndex)
	{
	    AchieveIndex = achieveIndex;
        LifeTime = 3f;
	}
}
