/*
 * Eases the chopper from the recorded start pose to targetPosition's position and facing over 4.5
 * s with no delay, then sets the end pose exactly.
 */
using UnityEngine;
using System.Collections;

public class ChopperMoveTowardTarget : ChopperBehaviour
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
		StopCoroutine("MoveIn");
		StartCoroutine("MoveIn");
	}
	
	private IEnumerator MoveIn()
	{
		Vector3 startPos = transform.position;
		Vector3 targetPos = targetPosition.position;
		
		Vector3 startFwd = transform.forward;
		Vector3 targetFwd = targetPosition.forward;
		
		Timer timer = new Timer(4.5f);
		while (timer)
		{
			float fraction = EasingFunction.easeInOut.Ease(timer.progress);
			chopperRoot.position = Vector3.Lerp(startPos, targetPos, fraction);
			chopperRoot.forward  = Vector3.Lerp(startFwd, targetFwd, fraction);
			
			yield return null;
		}
		
		// The final assignment lands exactly on the target, since the last loop frame can stop
		// short of a fraction of 1.
		chopperRoot.position = targetPos;
		chopperRoot.forward  = targetFwd;
	}
}
