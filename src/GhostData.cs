/*
 * Stores a recorded run as a Hashtable, so the JSON encoder can write the object itself. Key
 * "time" holds the run length, and key "game_data" holds the seed and the list of PositionData
 * samples, which are Hashtables too. It can be built from live samples, from a JSON string or from
 * an already decoded Hashtable. toJSON writes it back out in the same shape.
 */
using System.Collections;
using UnityEngine;

public class GhostData : System.Collections.Hashtable 
{
	public float time;
	
	public GhostData (System.Collections.ArrayList positions, int seed)
	{
		this.seed = seed;
		this.positions = positions;
		// The time comes from the last sample, so the list must hold at least one PositionData.
		time = (this.positions[this.positions.Count - 1] as PositionData).time;
		
		Add("time", time);
		Add("game_data", GetGameData());
	}
	
	public int seed   		  { get; private set; }
	public ArrayList positions { get; private set; }
	
	public GhostData(string json)
	{
		Hashtable outerHash = (Hashtable) JSON.JsonDecode(json);
		
		// Going through ToString lets the value parse whatever numeric type the decoder produced.
		time = float.Parse(outerHash["time"].ToString());
		
		Hashtable ht = (Hashtable) outerHash["game_data"];
		seed = int.Parse(ht["seed"].ToString());
		
		positions = new ArrayList();
		
		ArrayList ps = (ArrayList) ht["positions"];
		
		for (int i = 0; i < ps.Count; i++)
		{
			Hashtable h = ps[i] as Hashtable;
			positions.Add(new PositionData(h));
		}
		
		Add("time", time);
		Add("game_data", GetGameData());
	}
	
	/// <summary>
	/// Expects "seed" decoded as a float box; an int or double box would make the cast throw. This
	/// path leaves time at 0, and encodes it so.
	/// </summary>
	public GhostData (Hashtable ht)
	{
		Hashtable gameData = (Hashtable) ht["game_data"];
		
		seed = (int) (float) gameData["seed"];
		
		positions = new ArrayList();

		ArrayList ps = (ArrayList) gameData["positions"];

		for (int i = 0; i < ps.Count; i++)
		{
			Hashtable h = ps[i] as Hashtable;
			positions.Add(new PositionData(h));
		}
		
		Add("time", time);
		Add("game_data", GetGameData());
	}

    public Hashtable GetGameData()
    {
        Hashtable ht = new Hashtable();
        // This adds the same positions list, not a copy, and the seed is logged on every call.
        ht.Add("positions", positions);
        ht.Add("seed", seed);
        Debug.Log("[GHOST DATA] SEED COMMITTED: " + seed);
        return ht;
    }
	
	public string toJSON()
	{
		return JSON.JsonEncode(this);
	}
}
