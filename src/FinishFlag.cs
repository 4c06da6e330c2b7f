/*
 * Once the player spawns, it walks along the track each frame from the player's spot by the race's
 * remaining distance. When that walk fits on the track built so far, it places the flag there once
 * and stops.
 */
using UnityEngine;
using System.Collections;

public class FinishFlag : MonoBehaviour
{
	public RaceController controller;
	public PlayerSpawner spawner;
	public GameObject flag;

	private RoadTraveller player;

	private void Awake()
	{
		spawner.onPlayerSpawned += (rt) =>
		{
			player = rt;
			StartCoroutine(WaitForFinish());
		};
	}

	private IEnumerator WaitForFinish()
	{
		float distRem;
		Segment seg;
		float t;
		while (true)
		{
			distRem = controller.distanceToGo;
			seg = player.currentSegment;
			t = player.currentTime;
			// The walk fails while the track does not yet reach far enough, so it is retried next
			// frame from fresh values.
			if (CurveWalk(distRem, ref seg, ref t))
				break;

			yield return null;
		}

		Vector3 finishPos = seg.Evaluate(seg.Reparameterize(t));
		Instantiate(flag, finishPos, Quaternion.identity);
	}

	/// <summary>
	/// Turns distance into segment time by dividing by segment length and carries any leftover into
	/// connected segments. From t 0.5 on a length-100 segment, walking 80 uses 50 there and
	/// continues 30 into the next segment from t 0. Returns false if the track ends first.
	/// </summary>
	private bool CurveWalk(float distToWalk, ref Segment seg, ref float time)
	{
		while (distToWalk > 0)
		{
			float dt = distToWalk/seg.length;
			float endT = time + dt;
			if ( endT <= 1 )
			{
				distToWalk = 0;
				time = endT;
			}
			else
			{
				float distInSeg = (1-time) * seg.length;
				distToWalk -= distInSeg;
				
				time = 0;
				seg = seg.connectedSegment;
				
				//reached end of track
				if (seg == null)
					return false;
			}
		}
		
		return true;
	}
}
