// Stand-in for the GameAnalytics SDK's design events (GA.API.Design.NewEvent).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records each design event in order and logs it, instead of sending it to an analytics service.
/// </summary>
public static class GA
{
	public static class API
	{
		public static class Design
		{
			public static readonly List<string> events = new List<string>();

			public static void NewEvent(string eventName)
			{
				events.Add(eventName);
				Debug.Log("[GA] Design event: " + eventName);
			}
		}
	}
}
