/*
 * After a 1.2 s pause, eases the chopper from the recorded start pose to targetPosition's position
 * and facing over 3 s, then sets the end pose exactly.
 */
using UnityEngine;
using System.Collections;

public class ChopperMoveToSide : ChopperBehaviour
{
	public Chopper chopper;
	private Transform chopperRoot;
	public Transform targetPosition;

	private void Start()
	{
		chopperRoot = chopper.transform;
	}

	public override void StartBehaviour()
	{
		// Restarting cancels a move already in progress, so two loops never drive the chopper at
		// once.
		StopCoroutine("WaitAndMoveIn");
		StartCoroutine("WaitAndMoveIn");
	}
	
	private IEnumerator WaitAndMoveIn()
	{
		yield return new WaitForSeconds(1.2f);

		Vector3 startPos = transform.position;
		Vector3 targetPos = targetPosition.position;

		Vector3 startFwd = transform.forward;
		Vector3 targetFwd = targetPosition.forward;
		
		Timer timer = new Timer(3f);
		while (timer)
		{
			float fraction = EasingFunction.easeInOut.Ease(timer.progress);
			chopperRoot.position = Vector3.Lerp(startPos, targetPos, fraction);
			chopperRoot.forward  = Vector3.Lerp(startFwd, targetFwd, fraction);

			yield return null;
		}

		// Set after the loop because the last frame's eased fraction can stop short of the target.
		chopperRoot.position = targetPos;
		chopperRoot.forward  = targetFwd;
	}

}
