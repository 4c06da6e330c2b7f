/*
 * One ghost sample: a Hashtable under short keys, mirrored by read-only properties, so it encodes
 * to JSON directly and can be rebuilt from a decoded table.
 */
using System.Collections;
using UnityEngine;

public class PositionData : System.Collections.Hashtable 
{
	public PositionData(float time, Vector3 pos, Vector3 fwd, float distance, string action = "")
	{
		this.time = time;
		this.pos = pos;
		this.fwd = fwd;
		this.dist = distance;
		this.action = action;
		
		asHash();
	}
	
	public PositionData(Hashtable ht)
	{
		// Direct unboxing needs each number stored as a float and "a" stored as a string; other
		// boxed types make the cast throw.
		time = (float) ht["t"];
		
		pos = new Vector3((float) ht["x"], (float) ht["y"], (float) ht["z"]);
		
		fwd = new Vector3((float) ht["fx"], (float) ht["fy"], (float) ht["fz"]);
		
		dist = (float) ht["d"];
		
		action = (string) ht["a"];
		
		asHash();
	}
	
	
	/// <summary>
	/// Hashtable.Add throws on a key that already exists, so this runs once per instance, at the
	/// end of a constructor.
	/// </summary>
	void asHash()
	{
		Add("t", time);
		Add("x", pos.x);
		Add("y", pos.y);
		Add("z", pos.z);
		Add("fx", fwd.x);
		Add("fy", fwd.y);
		Add("fz", fwd.z);
		Add("d", dist);
		Add("a", action);
	}
	
	
	public float time { get; private set; }
	
	public Vector3 pos { get; private set; }
	
	public Vector3 fwd { get; private set; }
	
	public float dist { get; private set; }
	
	public string action { get; private set; }
}
