/*
 * Records the player's trip for a ghost replay. startTravel stamps the start time, and Update
 * raises doSavePos once each save interval has passed. savePos then stores a sample of time,
 * position, direction and distance flown, clears the flag and schedules the next one. saveData
 * packs the samples with the track seed into GhostData and stores its JSON in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class TravelData : MonoBehaviour
{
	public GameObject target;
	private RoadTraveller _rt;
	/// <summary>
	/// Static, so TRAVEL_TIME reads state shared across instances; the last TravelData to wake
	/// becomes Instance.
	/// </summary>
	private static bool _started = false;
	private static TravelData _instance = null;
	public static TravelData Instance
	{
		get
		{
			return _instance;
		}
	}

	public static float START_TIME
	{
		get;
		private set;
	}

	public static int LAST_TRAVEL_TIME_IN_MS = 0;
	public static float TRAVEL_TIME
	{
		get
		{
			if(_started)
			{
				return UnityEngine.Time.time - START_TIME;
			}
			return 0;
		}
	}

	private bool _doSavePos = false;
	public bool doSavePos
	{
		get
		{
			return _doSavePos;
		}
	}

	private float _time;
	private Vector3 _pos;
	private float _nextSaveTime;
	private float _posSaveTime = 1f;
	public ArrayList positions
	{
		get;
		private set;
	}

	public GhostData gd
	{
		get;
		private set;
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		positions = new ArrayList();

		_rt = target.GetComponent<RoadTraveller>();
	}

	public void startTravel()
	{
		// float.MinValue means keep the current interval, which is 1 s by default.
		startTravel(float.MinValue);
	}

	public void startTravel(float posSaveTime)
	{
		if(float.MinValue < posSaveTime)
		{
			_posSaveTime = posSaveTime;
		}

		START_TIME = UnityEngine.Time.time;
		setNextSaveTime();
		_started = true;
	}

	public void stopTravel()
	{
		// Example: 12.3456 s of travel becomes 12346 ms.
		LAST_TRAVEL_TIME_IN_MS = Mathf.RoundToInt(TRAVEL_TIME*1000);
		_started = false;
	}

	void Update()
	{
		if(!_started)
		{
			return;
		}

		_time = TRAVEL_TIME;

		// The flag stays raised until savePos clears it, so frames passed without saving don't
		// queue extra samples.
		if(_time >= _nextSaveTime && !_doSavePos)
		{
			_doSavePos = true;
		}
	}

	private void setNextSaveTime()
	{
		// Measured from the current travel time, so a late savePos delays every later sample.
		_nextSaveTime = TRAVEL_TIME + _posSaveTime;
	}

	
	public void savePos()
	{
		_doSavePos = false;
		_time = TRAVEL_TIME;
		_pos = target.transform.position;
		Vector3 dir = target.transform.forward;
		float distFlown = _rt.distanceFlown;
		PositionData pd = new PositionData(_time, _pos, dir, distFlown, "");
		positions.Add(pd);
		setNextSaveTime();
	}

	public void saveAction(string action)
	{
	}

	public GhostData saveData()
	{
		gd = new GhostData(positions, SegmentPool.mySpecialRandomSeed);
		PlayerPrefs.SetString("ghost_data", gd.toJSON());
		return gd;
	}

	public void deleteData()
	{
		if(PlayerPrefs.HasKey("ghost_data"))
		{
			PlayerPrefs.DeleteKey("ghost_data");
		}
	}

}
