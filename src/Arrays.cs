using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List helpers.
/// </summary>
public static class Arrays
{
	/// <summary>
	/// A random element; the list must not be empty.
	/// </summary>
	public static T PickRandom<T>(this IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Wraps an index into 0..count-1, also from below: Cycle(-1, 4) is 3, Cycle(5, 4) is 1.
	/// </summary>
	public static int Cycle(int index, int count)
	{
		return ((index % count) + count) % count;
	}
}
