/*
 * Replays a recorded ghost by moving the ghost transform between PositionData samples according to
 * the shared TravelData.TRAVEL_TIME clock. Call initialize with the samples before
 * StartGhostRider. Each Update finds the sample at or after the current time and interpolates from
 * the sample before it, updating the distance flown and the finished flag.
 */
using UnityEngine;
using System.Collections;

public class GhostTraveller : MonoBehaviour 
{	
	ArrayList _positions;
	
	public Transform ghost;

	float _time;
	
	int _positionIndex = 0;
	
	bool _doRide = false;

	public float _distanceFlown = 0.0f;
	
	public bool finished
	{
		get
		{
			return _finished;
		}
	}

	bool _finished = false;
	
	void Start () 
	{
	}
	
	public void initialize(ArrayList positions)
	{
		_positions = positions;
	}
	
	public void StartGhostRider()
	{
		_doRide = true;
		// This moves this object, not ghost, to the first sample.
		transform.position = (_positions[0] as PositionData).pos;
	}

	public void StopGhostRider()
	{
		_doRide = false;
	}
	
	void doUpdate()
	{	
		
		if (!_doRide) return;

		_time = TravelData.TRAVEL_TIME;

		PositionData cur = getPositionDataInTime(_time);

		// Nothing moves while the index is 0, that is, until the time passes the first sample.
		if (_positionIndex <= _positions.Count - 1 && _positionIndex > 0)
		{
			PositionData old = (PositionData) _positions[_positionIndex - 1];
			
			// Example: samples at times 2 and 3 with distances 100 and 140; a time of 2.25 gives t
			// = 0.25 and a distance of 110.
			float t = (_time - old.time) / (cur.time - old.time);
			
			if (t > 1)
			{
				t = 1;
			}
			
			_distanceFlown = old.dist + (cur.dist - old.dist) * t;
			
			if (_positionIndex >= _positions.Count - 1 && t >= 1)
			{
				_finished = true;
			}
			
			ghost.transform.position = old.pos + (cur.pos - old.pos) * t;
			ghost.transform.forward = cur.fwd;
		}
	}
	
	public float DistanceFlown 
	{
		get
		{
			return _distanceFlown;
		}
	}

	
	void Update () 
	{
		doUpdate();
	}
	
	PositionData getPositionDataInTime(float t)
	{
		int len = _positions.Count;
		PositionData cur = (PositionData) _positions[len - 1];
		
		// The search runs forward from the last index, so time is expected only to increase. Past
		// the last sample it returns the last one and leaves the index unchanged.
		for (int i = _positionIndex; i < len; i++)
		{
			if (t <= (_positions[i] as PositionData).time)
			{
				cur = (PositionData) _positions[i];
				_positionIndex = i;
				break;
			}
		}
		
		return cur;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.25f);
		Gizmos.DrawSphere(ghost.transform.position, 4);
	}
}
