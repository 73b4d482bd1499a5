/*
 * Tracks which numbered achievements the player has unlocked and stores them as one
 * colon-separated string under the "achive_new" key of PlayerPrefsFile. Init must run before any
 * Check method, because it creates the Unlocked list that AddAchieve reads. Each Check method
 * compares a running statistic against fixed thresholds and passes every threshold met to
 * AddAchieve. AddAchieve records a new id, saves at once, reports the key to PluginManager and
 * raises OpenAchievement. Thresholds are tested independently, so one large value can unlock
 * several achievements in a single call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements 
{
	/// <summary>
	/// Ids are kept in the order they were unlocked, and Save writes them in that order.
	/// </summary>
	public List<int> Unlocked;
	/// <summary>
	/// When true, AddAchieve sends the platform key again even for ids that are already unlocked.
	/// </summary>
	public bool RewriteAchievements;
	public int MaxCount = 69;

	/// <summary>
	/// Raised with the id only on the call that first adds that id to Unlocked.
	/// </summary>
	public event System.Action<int> OpenAchievement;
	public void Init()
	{
		Unlocked = new List<int> ();
		// Example: "1:2:17:" splits to "1", "2" and "17". RemoveEmptyEntries drops the empty piece
		// after the trailing colon, and an empty stored string gives no ids. A piece that is not
		// an integer makes int.Parse throw.
		string[] all = PlayerPrefsFile.GetString ("achive_new", string.Empty).Split (new char[]{':'}, System.StringSplitOptions.RemoveEmptyEntries);
		foreach(var s in all)
		{
			Unlocked.Add ( int.Parse (s) );
		}
	}

	public void Save()
	{
		// Produces text such as "1:2:17:", with a trailing colon that Init's split tolerates.
		string allUnlocked = string.Empty;
		foreach ( var id in Unlocked )
		{
			allUnlocked += id +":";
		}
		PlayerPrefsFile.SetString ("achive_new", allUnlocked);
	}

	/// <summary>
	/// An empty key skips the platform call but still records the id and raises the event.
	/// </summary>
	void AddAchieve ( int id, string key = "" )
	{
		// The Contains check keeps duplicates out of the list, so repeated checks with the same
		// value add nothing.
		if ( !Unlocked.Contains (id) )
		{
			Unlocked.Add ( id );
			// Saving comes before the plugin call and the event, so the id is already stored if
			// either of them throws.
			Save ();
			if ( key != string.Empty )
			{
				PluginManager.Instance.UnlockAchievement ( key );
			}
			if (OpenAchievement != null) 
			{
				OpenAchievement ( id );
			}
		}
		// This runs for new and already unlocked ids alike, so with the flag set every qualifying
		// check sends the key to PluginManager.
		if (RewriteAchievements) 
		{
			if ( key != string.Empty )
			{
				PluginManager.Instance.UnlockAchievement ( key );
			}
		}
	}

	/// <summary>
	/// Example: 2,000,000 meets the 1, 1,000, 100,000 and 1,000,000 thresholds, so ids 1 to 4 are
	/// passed on. Id 57 needs a value strictly above 1e100.
	/// </summary>
	public void CheckTotalScoreCount ( double value )
	{
		if (value >= 1d) 
		{
			AddAchieve (1, "ACHIEVEMENT_ID_1");
		}
		if (value >= 1000d) 
		{
			AddAchieve (2, "ACHIEVEMENT_ID_2");
		}
		if (value >= 100000d) 
		{
			AddAchieve (3, "ACHIEVEMENT_ID_3");
		}
		if (value >= 1000000d) 
		{
			AddAchieve (4, "ACHIEVEMENT_ID_4");
		}
		if (value >= 1000000000d) 
		{
			AddAchieve (5, "ACHIEVEMENT_ID_5");
		}
		if (value >= 10000000000d) 
		{
			AddAchieve (6, "ACHIEVEMENT_ID_6");
		}
		if (value >= 100000000000d) 
		{
			AddAchieve (7, "ACHIEVEMENT_ID_7");
		}
		if (value >= 10000000000000d) 
		{
			AddAchieve (8, "ACHIEVEMENT_ID_8");
		}
		if (value >= 100000000000000d) 
		{
			AddAchieve (9, "ACHIEVEMENT_ID_9");
		} 
		if ( value > 1e+100 )
		{
			AddAchieve ( 57, "ACHIEVEMENT_ID_57" );
		}
	}

	/// <summary>
	/// Example: a value of 150 passes ids 10 and 11. Values below 10 unlock nothing.
	/// </summary>
	public void CheckSPS (double value)
	{
		if (value >= 10d) 
		{
			AddAchieve (10, "ACHIEVEMENT_ID_10");
		}
		if (value >= 100d) 
		{
			AddAchieve (11, "ACHIEVEMENT_ID_11");
		}
		if (value >= 1000d) 
		{
			AddAchieve (12, "ACHIEVEMENT_ID_12");
		}
		if (value >= 100000d) 
		{
			AddAchieve (13, "ACHIEVEMENT_ID_13");
		}
		if (value >= 1000000d) 
		{
			AddAchieve (14, "ACHIEVEMENT_ID_14");
		}
		if (value >= 10000000d) 
		{
			AddAchieve (15, "ACHIEVEMENT_ID_15");
		}
		if (value >= 1000000000d) 
		{
			AddAchieve (16, "ACHIEVEMENT_ID_16");
		}
	}

	/// <summary>
	/// Thresholds from 1,000 to 1,000,000,000 map to ids 17 to 20. Values below 1,000 unlock
	/// nothing.
	/// </summary>
	public void CheckTotalTapped (double value)
	{
		if (value >= 1000d) 
		{
			AddAchieve (17, "ACHIEVEMENT_ID_17");
		}
		if (value >= 100000d) 
		{
			AddAchieve (18, "ACHIEVEMENT_ID_18");
		}
		if (value >= 10000000d) 
		{
			AddAchieve (19, "ACHIEVEMENT_ID_19");
		}
		if (value >= 1000000000d) 
		{
			AddAchieve (20, "ACHIEVEMENT_ID_20");
		}
	}

	/// <summary>
	/// The incoming index is zero-based and is shifted to 1..9, so any other index unlocks nothing.
	/// Each building has tiers at 1, 50, 100, 500 and 600 owned. The first four tiers use ids from
	/// 21 + 4*(shifted - 1), and the 600 tier uses 60 + shifted. Example: index 2 becomes 3, and a
	/// value of 120 unlocks ids 29, 30 and 31.
	/// </summary>
	public void CheckBuildings (int id, ulong value)
	{
		id += 1;
		if (id == 1) 
		{
			if (value >= 1) 
			{
				AddAchieve (21, "ACHIEVEMENT_ID_21");
			}
			if (value >= 50) 
			{
				AddAchieve (22, "ACHIEVEMENT_ID_22");
			}
			if (value >= 100) 
			{
				AddAchieve (23, "ACHIEVEMENT_ID_23");
			}
			if (value >= 500) 
			{
				AddAchieve (24, "ACHIEVEMENT_ID_24");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 61, "ACHIEVEMENT_ID_61");
			}
		}
		if (id == 2) 
		{
			if (value >= 1) 
			{
				AddAchieve (25, "ACHIEVEMENT_ID_25");
			}
			if (value >= 50) 
			{
				AddAchieve (26, "ACHIEVEMENT_ID_26");
			}
			if (value >= 100) 
			{
				AddAchieve (27, "ACHIEVEMENT_ID_27");
			}
			if (value >= 500) 
			{
				AddAchieve (28, "ACHIEVEMENT_ID_28");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 62, "ACHIEVEMENT_ID_62");
			}
		}
		if (id == 3) 
		{
			if (value >= 1) 
			{
				AddAchieve (29, "ACHIEVEMENT_ID_29");
			}
			if (value >= 50) 
			{
				AddAchieve (30, "ACHIEVEMENT_ID_30");
			}
			if (value >= 100) 
			{
				AddAchieve (31, "ACHIEVEMENT_ID_31");
			}
			if (value >= 500) 
			{
				AddAchieve (32, "ACHIEVEMENT_ID_32");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 63, "ACHIEVEMENT_ID_63");
			}
		}
		if (id == 4) 
		{
			if (value >= 1) 
			{
				AddAchieve (33, "ACHIEVEMENT_ID_33");
			}
			if (value >= 50) 
			{
				AddAchieve (34, "ACHIEVEMENT_ID_34");
			}
			if (value >= 100) 
			{
				AddAchieve (35, "ACHIEVEMENT_ID_35");
			}
			if (value >= 500) 
			{
				AddAchieve (36, "ACHIEVEMENT_ID_36");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 64, "ACHIEVEMENT_ID_64");
			}
		}
		if (id == 5) 
		{
			if (value >= 1) 
			{
				AddAchieve (37, "ACHIEVEMENT_ID_37");
			}
			if (value >= 50) 
			{
				AddAchieve (38, "ACHIEVEMENT_ID_38");
			}
			if (value >= 100) 
			{
				AddAchieve (39, "ACHIEVEMENT_ID_39");
			}
			if (value >= 500) 
			{
				AddAchieve (40, "ACHIEVEMENT_ID_40");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 65, "ACHIEVEMENT_ID_65");
			}
		}
		if (id == 6) 
		{
			if (value >= 1) 
			{
				AddAchieve (41, "ACHIEVEMENT_ID_41");
			}
			if (value >= 50) 
			{
				AddAchieve (42, "ACHIEVEMENT_ID_42");
			}
			if (value >= 100) 
			{
				AddAchieve (43, "ACHIEVEMENT_ID_43");
			}
			if (value >= 500) 
			{
				AddAchieve (44, "ACHIEVEMENT_ID_44");
			}
			if ( value >= 600 )
			{
				AddAchieve ( 66, "ACHIEVEMENT_ID_66");
			}
		}
		if (id == 7) 
		{
			if (value >= 1) 
			{
				AddAchieve (45, "ACHIEVEMENT_ID_45");
			}
			if (value >= 50) 
			{
				AddAchieve (46, "ACHIEVEMENT_ID_46");
			}
			if (value >= 100) 
			{
				AddAchieve (47, "ACHIEVEMENT_ID_47");
			}
			if (value >= 500) 
			{
				AddAchieve (48, "ACHIEVEMENT_ID_48");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 67, "ACHIEVEMENT_ID_67");
			}
		}
		if (id == 8) 
		{
			if (value >= 1) 
			{
				AddAchieve (49, "ACHIEVEMENT_ID_49");
			}
			if (value >= 50) 
			{
				AddAchieve (50, "ACHIEVEMENT_ID_50");
			}
			if (value >= 100) 
			{
				AddAchieve (51, "ACHIEVEMENT_ID_51");
			}
			if (value >= 500) 
			{
				AddAchieve (52, "ACHIEVEMENT_ID_52");
			} 
			if ( value >= 600 )
			{
				AddAchieve ( 68, "ACHIEVEMENT_ID_68");
			}
		}
		if (id == 9) 
		{
			if (value >= 1) 
			{
				AddAchieve (53, "ACHIEVEMENT_ID_53");
			}
			if (value >= 50) 
			{
				AddAchieve (54, "ACHIEVEMENT_ID_54");
			}
			if (value >= 100) 
			{
				AddAchieve (55, "ACHIEVEMENT_ID_55");
			}
			if (value >= 500) 
			{
				AddAchieve (56, "ACHIEVEMENT_ID_56");
			} 
			if (value >= 600) 
			{
				AddAchieve ( 69, "ACHIEVEMENT_ID_69");
			}
		}
	}

	/// <summary>
	/// Thresholds of 100, 500 and 1,000 total buildings map to ids 58, 59 and 60.
	/// </summary>
	public void CheckBuildingsCount (ulong value)
	{
		if (value >= 100) 
		{
			AddAchieve (58, "ACHIEVEMENT_ID_58");
		}
		if (value >= 500) 
		{
			AddAchieve (59, "ACHIEVEMENT_ID_59");
		}
		if (value >= 1000) 
		{
			AddAchieve (60, "ACHIEVEMENT_ID_60");
		}
	}

}
