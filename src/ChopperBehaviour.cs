/*
 * Base for the attack moves a Chopper starts when its cutscene ends.
 */
using UnityEngine;

public abstract class ChopperBehaviour : MonoBehaviour
{
	public abstract void StartBehaviour();
}
