using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out segments from the current area. After minDuration..maxDuration segments it moves on
/// along one of the area's weighted connections, handing out the connection's segment first when
/// it has one. Every choice comes from mySpecialRandom, so the same seed builds the same road.
/// </summary>
public class SegmentPool : MonoBehaviour
{
	public static System.Random mySpecialRandom;
	public static int mySpecialRandomSeed;

	// The road starts in the first area.
	public SegmentArea[] areas;
	public bool isAllowedToMoveToAnotherArea = true;

	private bool areasInitialized;
	private SegmentArea currentArea;
	private int segmentsLeftInArea;

	public void Initialize(int seed)
	{
		mySpecialRandomSeed = seed;
		mySpecialRandom = new System.Random(seed);

		// SegmentArea.Initialize adds duplicates when called twice.
		if (!areasInitialized)
		{
			foreach (SegmentArea area in areas) area.Initialize();
			areasInitialized = true;
		}

		isAllowedToMoveToAnotherArea = true;
		EnterArea(areas[0]);
	}

	public Segment GetSegment(Segment.Type type)
	{
		return currentArea.GetSegment(type);
	}

	public Segment GetSegment(IEnumerable<Segment.Type> types)
	{
		if (segmentsLeftInArea <= 0 && isAllowedToMoveToAnotherArea
			&& currentArea.connections != null && currentArea.connections.Length > 0)
		{
			SegmentAreaConnection connection = PickWeighted(currentArea.connections);
			EnterArea(FindArea(connection.area));
			if (connection.segment != null)
			{
				return Place(connection.segment);
			}
		}
		segmentsLeftInArea--;
		return currentArea.GetSegment(types);
	}

	private void EnterArea(SegmentArea area)
	{
		currentArea = area;
		segmentsLeftInArea = mySpecialRandom.Next(area.minDuration, area.maxDuration + 1);
	}

	private SegmentArea FindArea(string name)
	{
		foreach (SegmentArea area in areas)
		{
			if (area.name == name) return area;
		}
		return null;
	}

	private Segment Place(GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		Segment seg = go.GetComponent<Segment>();
		seg.area = currentArea;
		go.transform.parent = GameObject.FindWithTag("RoadManager").transform;
		return seg;
	}

	private static T PickWeighted<T>(IList<T> items) where T : IWeighted
	{
		float combined = 0;
		foreach (T item in items) combined += item.weight;

		float random = (float)mySpecialRandom.NextDouble() * combined;
		foreach (T item in items)
		{
			if (random <= item.weight) return item;
			random -= item.weight;
		}
		return items[items.Count - 1];
	}
}
