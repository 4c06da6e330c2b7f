/*
 * Base for level phases chained into a flow. Setting completed or failed to true deactivates the
 * phase, calls its hook, and activates or stops the listed phases. Each change of running calls
 * OnActivate or OnDeactivate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LevelPhase : MonoBehaviour {

	public List<LevelPhase> unlocks;
	public List<LevelPhase> deactivates;
	public List<LevelPhase> unlockOnFailure;

	private bool _completed;
	public bool completed {
		get { return _completed; }
		set {
			// The hooks fire only on a false-to-true change, so UpdateRunning clears both flags on
			// activation to let a rerun complete or fail again.
			if (_completed != value) {
				_completed = value;
				if (_completed) {
					Complete();
				}
			}
		}
	}

	private bool _failed;
	public bool failed {
		get { return _failed; }
		set {
			if (_failed != value) {
				_failed = value;
				if (_failed) {
					Fail();
				}
			}
		}
	}


	protected CameraControl _cameraControl;
	protected CameraControl cameraControl {
		get {
			if (_cameraControl == null) {
				_cameraControl = GameObject.FindWithTag("CameraSystem").GetComponentInChildren<CameraControl>();
			}
			return _cameraControl;
		}
	}

	public bool _running;
	public bool running {
		get { return _running; }
		private set {
			if (_running != value) {
				_running = value;
				UpdateRunning();
			}
		}
	}

	void UpdateRunning() {
		if (_running) {
			completed = false;
			failed = false;
			OnActivate();
		} else {
			OnDeactivate();
		}
	}

	public void ActivatePhase(MonoBehaviour activator) {
		running = true;
	}

	void Complete() {
		// Order matters here: running = false triggers OnDeactivate before OnCompleted, and the
		// unlocked phases activate last.
		running = false;
		OnCompleted();
		foreach (LevelPhase p in unlocks) {
			p.ActivatePhase(this);
		}
		foreach (LevelPhase p in deactivates) {
			p.running = false;
		}
	}

	void Fail() {
		running = false;
		OnFailure();

		foreach (LevelPhase p in unlockOnFailure) {
			p.running = true;
		}
	}

	void Start () {
		StartCoroutine("OnStart");
	}

	IEnumerator OnStart() {
		Initialize();
		yield return null;
		// A _running already set before Start, such as through the public field, is activated
		// directly here, because the setter would see no change.
		if (_running) {
			completed = false;
			failed = false;
			OnActivate	();
		}
		if (_completed) {
			Complete();
		}
	}

	public void Reset() {
		completed = false;
		failed = false;
		// Cleared through the field, so OnDeactivate is not called.
		_running = false;
		OnReset();
		
		StartCoroutine("OnStart");
	}

	public virtual void Initialize() {}

	public virtual void OnActivate() {}
	
	public virtual void OnDeactivate() {}

	public virtual void OnCompleted() {}

	public virtual void OnFailure() {}

	public virtual void OnReset() {}
	
}
