using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One specific challenge that has been sent. This is what you click on on the challenge screen.
/// </summary>
public class Challenge
{
	private static Dictionary<string, Challenge> pool = new Dictionary<string, Challenge>();
	
	/// <summary>
	/// Returns the existing Challenge for a known id, and the other arguments are then ignored. The
	/// pool is static, so entries last for the life of the app.
	/// </summary>
	public static Challenge Create (string id, string hash, int time, int levelId, Person challenger)
	{
		Challenge ch;

		//Grab the challenge if  we already have it, or create it if  we don't.
		if (!pool.TryGetValue(id, out ch)) {
			ch = new Challenge(id, hash, time, levelId, challenger);
			pool.Add(id, ch);
		}
		
		return ch;
	}

	public Challenge(string id, string hash, int time, int levelId, Person challenger)
	{
		this.id = id;
		this.hash = hash;
		this.time = time;
		this.levelId = levelId;
		this.challenger = challenger;
	}

	public string id {get; private set;}

	public string hash {get; private set;}

	public int time {get;private set;}

	public int levelId {get;private set;}
	
	public Person challenger {get;private set;}
	
	public GhostData ghostData {get;set;}

}
