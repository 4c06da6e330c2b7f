using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelInitialization : MonoBehaviour {
	public List<Initializer> initializers;
	public bool ready {
		get;
		private set;
	}
	public float progress {
		get;
		private set;
	}

	void Awake() {
		StartCoroutine("Initialize");
		StartCoroutine("UpdateProgress");
	}

	IEnumerator Initialize() {
		internalProgress = 0;
		foreach (Initializer init in initializers) {
			// Null entries are skipped but still add their share, so the total still reaches 1.
			if(init != null) {
				current = init;
				yield return StartCoroutine(init.Initialize());
				//wait a frame between each initialisation
				yield return null;
			}

			//not entirely accurate; for ease I let each call of Initialize() count as equal.
			internalProgress += 1f/initializers.Count;
		}
		ready = true;
	}

	IEnumerator UpdateProgress() {
		while(!ready) {
			// Completed steps plus the running step's share; with 4 steps, 2 done and current at
			// 0.5, this gives 0.5 + 0.25 * 0.5 = 0.625.
			progress = internalProgress + (1/(float)initializers.Count * (current != null ? current.progress : 0f));
			yield return null;
		}
		progress = 1;
	}

	//return coroutine to wait for
	public Coroutine WaitUntilReady() {
		return StartCoroutine(Wait());
	}

	IEnumerator Wait() {
		while (!ready) {
			yield return null;
		}
	}

	//working variables
	float internalProgress;
	Initializer current;
}
