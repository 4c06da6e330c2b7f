/*
 * Holds an award's time limit and localized name, and picks the best award that a race time earns.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Award
{
	public float maxTime;

	public string localizationKey;
	
	public string Name
	{
		get
		{
			return Localization.Translate(localizationKey);
		}
	}

	/// <summary>
	/// The smallest maxTime at or above raceTime wins. With limits 60, 90 and 120, a time of 75
	/// gives 90 and a time of 130 gives null.
	/// </summary>
	public static Award HighestAward(List<Award> awards, float raceTime)
	{
		float maxTime = float.PositiveInfinity;
		int maxIdx = -1;
		for (int i=0; i<awards.Count; i++)
		{
			if ( (raceTime <= awards[i].maxTime)
			  && (awards[i].maxTime < maxTime) )
			{
				maxTime = awards[i].maxTime;
				maxIdx = i;
			}
		}
		
		if (maxIdx == -1)
			return null;
		
		return awards[maxIdx];
	}
}
