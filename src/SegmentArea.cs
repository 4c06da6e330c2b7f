/*
 * Describes a road area as a set of segment prefabs grouped by Segment.Type, plus weighted
 * connections to other areas. Initialize must run before GetSegment, because it builds the table
 * of prefabs by type. GetSegment picks one prefab at random, weighted by each prefab's weight and
 * drawn from SegmentPool's shared random. It then instantiates that prefab under the
 * RoadManager-tagged object and points the new segment's area back at this area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SegmentAreaConnection : IWeighted
{
	public string area;
	public GameObject segment;

	/// <summary>
	/// This is public so it can be edited and serialized, while weight exposes it read-only for
	/// IWeighted.
	/// </summary>
	public float _weight = 1f;

    public float weight { get { return _weight; } }
}

[System.Serializable]
public class SegmentArea 
{
    public int minDuration = 5;
    public int maxDuration = 10;

    public enum BossType : int { None, ChopperForwards, ChopperSideways, DropshipA, DropshipB }
    
    /// <summary>
    /// A private dictionary is not filled from serialized data, so only Initialize fills it.
    /// </summary>
    Dictionary<Segment.Type, List<Segment>> segments = new Dictionary<Segment.Type, List<Segment>>();
    
    public string name;
    public bool hasBoss { get { return bossType != BossType.None; } }
    public BossType bossType;
    public SegmentAreaConnection[] connections;
    public GameObject[] prefabs;

    public void Initialize()
    {
        foreach (GameObject go in prefabs)
        {
            // Every prefab must carry a Segment component.
            Segment seg = go.GetComponent<Segment>();
            Segment.Type type = seg.type;
            if (!segments.ContainsKey(type))
            {
                segments.Add(type, new List<Segment>());
            }
            segments[type].Add(seg);
        }
    }

    public Segment GetSegment(IEnumerable<Segment.Type> types)
    {
        return InstantiateSeg(FindSegment(FindSegments(types)));
    }

    public Segment GetSegment(Segment.Type type)
    {
        // Null when no prefab has this type.
        return segments.ContainsKey(type) ? InstantiateSeg(FindSegment(segments[type])) : null;
    }

    /// <summary>
    /// This runs lazily and goes through the types in order, skipping types that have no prefabs.
    /// If a type appears twice, its segments are listed twice, which doubles their chance of being
    /// picked.
    /// </summary>
    IEnumerable<Segment> FindSegments(IEnumerable<Segment.Type> types)
    {
        foreach (Segment.Type type in types)
        {
            if (segments.ContainsKey(type))
            {
                foreach (Segment seg in segments[type])
                {
                    yield return seg;
                }
            }
        }
    }

    /// <summary>
    /// Works as a roulette wheel. For weights 1 and 3 the total is 4: a roll of 2.5 is above 1,
    /// leaving 1.5 after subtraction, which is at most 3, so the second segment is picked.
    /// </summary>
    Segment FindSegment(IEnumerable<Segment> segments)
    {
        // GetSegment with types that match no prefab ends up throwing here.
        if (!segments.Any())
        {
            throw new Exception("No segments in the list, this is unacceptable");
        }

        float combinedWeight = segments.Sum(item => item.weight);
        float random = (float)SegmentPool.mySpecialRandom.NextDouble() * combinedWeight;

        Segment last = null;
        foreach (Segment item in segments)
        {
            if (random <= item.weight)
            {
                return item;
            }
            random -= item.weight;
            last = item;
        }

        // last is reached only if float rounding leaves the roll above the final weight.
        return last; // shouldn't happen, but compiler wants code branch to end with a return
    }

    Segment InstantiateSeg(Segment prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab.gameObject) as GameObject;
        Segment seg = go.GetComponent<Segment>();
        seg.area = this;
        // Needs an object tagged RoadManager in the scene.
        go.transform.parent = GameObject.FindWithTag("RoadManager").transform;
        return seg;
    }
}
