/*
 * Base for components started through the Initialize coroutine; progress defaults to 0 or 1 from
 * finished.
 */
using UnityEngine;
using System.Collections;

public abstract class Initializer : MonoBehaviour 
{
	public abstract bool finished { get; }

	public virtual float progress { get { return finished ? 1.0f : 0.0f; } }

	public abstract IEnumerator Initialize();
}
