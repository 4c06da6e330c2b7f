/*
 * Keeps a short road of track segments ahead of the player as a singly linked chain starting at
 * firstSeg and following connectedSegment. BuildRoad takes a begin segment and appends SEG_COUNT
 * more; afterwards each segment change by the player starts a coroutine that waits three seconds,
 * drops the first segment unless the race has finished, and appends one at the end. Near the end
 * of the race AddSegment asks the pool for an End segment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour {
	public const int SEG_COUNT = 5;
	public Segment firstSeg {get;private set;}
	public Segment.Type beginType;
	public SegmentPool pool;

	public PlayerSpawner playerSpawner;

	private RoadTraveller player;
	private RaceController raceController;
	
	private bool _gameFinished;
	
	private float totalDistanceSpawned = 0;

	void Awake(){
		GameEvents.instance.playerSpawned.Subscribe(OnPlayerSpawned);
		GameEvents.instance.playerFinished.Subscribe(HandlePlayerFinished);

		// Each spawned player gets this handler, so every segment change schedules one
		// delete-and-append.
		playerSpawner.onPlayerSpawned += (RoadTraveller player) => {
			player.onSegmentChanged += (Segment oldSeg, Segment newSeg) => {
				this.StartCoroutine(DestroyAfter(3f));
			};
		};

		raceController = Hierarchy.GetComponentWithTag<RaceController>();
	}

	private void OnPlayerSpawned(GameObject playerObject){
		player = playerObject.GetComponentInChildren<RoadTraveller>();
		GameEvents.instance.playerSpawned.Unsubscribe(OnPlayerSpawned);
	}

	void HandlePlayerFinished (){
		GameEvents.instance.playerFinished.Unsubscribe(HandlePlayerFinished);
		_gameFinished = true;
	}

	private IEnumerator DestroyAfter(float time) {
		yield return new WaitForSeconds(time);
		if (!_gameFinished) {
			DeleteFirst();
		}
		// After the finish nothing is removed, but a segment is still appended for each change.
		AddSegmentsToEnd();
	}
	
	public void BuildRoad ()
	{
		firstSeg = pool.GetSegment(beginType);
		for (int i = 0; i < SEG_COUNT; i++)
		{
			AddSegmentsToEnd();
		}
	}

	public void DeleteRoad()
	{
		DeleteSegment(firstSeg);
	}
	
	public void DeleteFirst() {
		var newFirst = firstSeg.connectedSegment;
		GameObject.Destroy(firstSeg.gameObject);
		firstSeg = newFirst;
	}
	
	private void DeleteSegment (Segment segment)
	{
		if (segment.connectedSegment != null)
		{
			DeleteSegment(segment.connectedSegment);
		}
		GameObject.Destroy(segment.gameObject);
	}

	public Segment GetPrevious(Segment seg){
		// Linear walk from the head; returns null for firstSeg itself or for a segment not in the
		// chain.
		for(Segment cur = firstSeg; cur!=null; cur=cur.connectedSegment){
			if (cur.connectedSegment == seg) return cur;
		}
		return null;
	}

	public void AddSegmentsToEnd(){
		AddSegment(FindEnd(firstSeg));
	}

	private Segment FindEnd(Segment seg){
		if (seg.connectedSegment == null) return seg;
		return FindEnd(seg.connectedSegment);
	}
	
	public Segment AddSegment(Segment to)
	{
		Segment selected = null;
		
		// Past 80% race progress the pool is asked for an End segment and stops moving to another
		// area.
		bool mustSelectEnd = raceController.progress > 0.8f;
		if (mustSelectEnd) {
			selected = pool.GetSegment(Segment.Type.End);
			pool.isAllowedToMoveToAnotherArea = false;
		    // With no End segment in the area, the road goes on with an ordinary connected one.
		    if (selected == null) {
		    	Debug.Log("No END segment found from Segment " + to.name);
		    	selected = pool.GetSegment(to.connectedTypes);
		    }
		} else {
			selected = pool.GetSegment(to.connectedTypes);			
		}
		
		// The new segment starts at the previous segment's end point and direction, so the road
		// stays continuous.
		selected.beginDirection = to.endDirection;
		selected.beginPoint = to.endPoint;
		to.connectedSegment = selected;
		
		totalDistanceSpawned += selected.length;
		
		return selected;
	}
}
