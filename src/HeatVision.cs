/*
 * Runs a timed special power: Activate starts a coroutine that flashes the screen white, switches
 * on the heat-vision camera effect and a delayed hint, keeps the power up for effectDuration
 * seconds, then runs the reverse sequence. Every frame, whether or not the power is active, Update
 * drops destroyed targets and selects the best visible subscribed target ahead of the player.
 * Shoot fires a beam at that target, and isFiring freezes the selection until heat-up and cooldown
 * have passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeatVision : SpecialPower {
	private Transform _trans;
	
	public GameObject shotPrefab;
	public GameObject explosionPrefab;
	public GameObject pickupToSpawn;
	
	public LayerMask blockLayers;
	public Transform origin;
	
	public float maximumDistance = 400;
	public float minimumDistance = 50;
	
	public float minimumDot = 0.707f;
	
	public float effectDuration = 10;
	public float shotHeatupTime = 0.5f;
	public float cooldownTime = 1.5f;
	
	private HeatVisionTarget bestTarget;
	
	public AudioAsset shotSound;
	public AudioPlayer shotPlayer;
	
	public AudioAsset heartbeat;
	public AudioAsset effectIn;
	public AudioAsset effectOut;
	public AudioPlayer heartbeatPlayer;
	
	private HeatVisionCameraEffects cameraEffects;
	private EdgeDetectCombine edgeDetect;
	private Notification.NotificationHandle currentNotifier;
	
	private List<HeatVisionTarget> targets = new List<HeatVisionTarget>();
	
	Transform trans { get { if (_trans == null) _trans = transform; return _trans; } }

	public bool isActive { get; private set; }
	public bool canFire { get; private set; }
	public bool isFiring { get; private set; }
	
	public void Subscribe (HeatVisionTarget target) {
		if (!targets.Contains(target))
			targets.Add(target);
	}
		
	public void Unsubscribe (HeatVisionTarget target) {
		targets.Remove(target);
	}
	
	protected override void OnBossArrived(){}
	protected override void OnBossLeft(){}
	
	/// <summary>
	/// Finds the camera rig by tag; the edge-detect effect is optional and switched off, but the
	/// heat-vision effect is used without a null check and starts disabled.
	/// </summary>
	void Start () {
		GameObject cameraSystemOb = GameObject.FindWithTag("CameraSystem");
		edgeDetect = cameraSystemOb.GetComponentInChildren<EdgeDetectCombine>();
		
		if(edgeDetect != null)
			edgeDetect.enabled = false;
		
		cameraEffects = cameraSystemOb.GetComponentInChildren<HeatVisionCameraEffects>();
		cameraEffects.DisableHeatVision();
	}
		
	/// <summary>
	/// Returns true only when a new run starts; it refuses during a boss, or while an earlier run
	/// is still fading out, since isActive clears only when DoDeactivate ends.
	/// </summary>
	public bool Activate() {
		if (bossPresent)
			return false;
		
		if(isActive) 
			return false;
		
		StartCoroutine("DoHeatVision");
		
		return true;
	}
	
	public void Shoot() {
		if (bossPresent)
			return;
		
		if(!bestTarget)
			return;

		StartCoroutine(FireBeam(bestTarget));
	}
	
	/// <summary>
	/// isActive is set first to block a second Activate, and the effect switches on only after the
	/// 0.1 second white fade has covered the screen.
	/// </summary>
	IEnumerator DoHeatVision() {
		isActive = true;
		FaderOnGUI.color = Color.white;
		yield return FaderOnGUI.FadeOut(0.1f);
		yield return new WaitForSeconds(0.05f);
		AudioPlayer.Blast(effectIn, Camera.main.transform.position);
		cameraEffects.EnableHeatVision();
		StartCoroutine("ShowNotifier");
		canFire = true;
		FaderOnGUI.FadeIn(0.1f);
		for (var t = new Timer(effectDuration); t; )
			yield return null;
		yield return StartCoroutine("DoDeactivate");
	}

	/// <summary>
	/// Mirror of DoHeatVision: firing and the hint stop at once, the effect switches off only
	/// behind the white flash, and isActive clears last.
	/// </summary>
	IEnumerator DoDeactivate() {
		KillNotifier();
		canFire = false;
		FaderOnGUI.Clear();
		FaderOnGUI.color = Color.white;
		yield return FaderOnGUI.FadeOut(0.05f);
		AudioPlayer.Blast(effectOut, Camera.main.transform.position);
		for (var t = new Timer(0.05f); t; )
			yield return null;
		cameraEffects.DisableHeatVision();
		yield return FaderOnGUI.FadeIn(0.1f);
		FaderOnGUI.color = Color.black;
		isActive = false;
	}

	IEnumerator ShowNotifier () {
		yield return new WaitForSeconds(1.0f);
		currentNotifier = Hierarchy.GetComponentWithTag<Notification>("Notification").Notify("notifier_title_hint", "notifier_zforheatvision", true);
	}
	
	void KillNotifier () {
		if (currentNotifier != null)
			currentNotifier.Stop ();
	}
	
	IEnumerator FireBeam(HeatVisionTarget target) {
		// Set first so DetermineTarget leaves bestTarget alone for the whole shot.
		isFiring = true;
		
		if (bestTarget != null && bestTarget != target)
			bestTarget.Deselect();
		
		if (target != null)
			target.Select();
		
		bestTarget = target;
		
		ParticleBeam beam = ParticleBeam.Create(shotPrefab, origin.position, target.targetPosition.position);
		beam.fadeoutAfterTime = shotHeatupTime;
		beam.SetOrigin(origin);
		
		shotPlayer.PlayAsset(shotSound);
		
		// Heat-up: if the target is destroyed meanwhile, Unity's null check ends the wait early
		// and skips the destruction below.
		var t = new Timer(shotHeatupTime, true);
		while (t && target != null)
			yield return null;
		
		if (target != null) {
			target.GetComponentInChildren<ReplaceWithBrokenPrefabOnTriggerEnter>().DestroyAgressively(origin);
			Instantiate(explosionPrefab, target.targetPosition.position, Quaternion.identity);
			Instantiate(pickupToSpawn, target.targetPosition.position, Quaternion.identity);
		}
		
		// With the defaults, one shot locks targeting for 0.5 + 1.5 = 2 seconds.
		t = new Timer(cooldownTime);
		while (t)
			yield return null;
		
		isFiring = false;
	}
	
	void Update () {
		CullTargets();
		DetermineTarget();
	}
	
	/// <summary>
	/// Chooses the target closest in direction to the flattened forward vector. It must lie between
	/// the squared distances (50 and 400 become 2500 and 160000, so a target 30 away at 900 is
	/// skipped), and beat the best dot product so far, which starts at minimumDot. It must also
	/// pass the line-of-sight test. Each accepted target raises the bar, so the most centred one
	/// wins.
	/// </summary>
	void DetermineTarget () {
		if (isFiring)
			return;
		
		var forward = trans.forward.FlattenY();
		float maxSqrDistance = maximumDistance * maximumDistance, minSqrDistance = minimumDistance * minimumDistance;
		var dot = minimumDot;
		HeatVisionTarget newTarget = null;
		
		for (int i = targets.Count - 1; i >= 0; i--) {
			var target = targets[i];
			var delta = target.trans.position - trans.position;
			var deltaMag = delta.sqrMagnitude;
			if (deltaMag < maxSqrDistance && deltaMag > minSqrDistance) {
				var currentDot = Vector3.Dot(delta.normalized, forward);
				if (currentDot > dot) {
					var valid = true;
					RaycastHit rcHit;
					// A blocking hit still counts as visible when the collider belongs to this
					// target or one of its children; no hit counts as visible.
					if (Physics.Linecast(origin.position, target.targetPosition.position, out rcHit, blockLayers)) {
						var hParent = Hierarchy.GetComponentInParents<HeatVisionTarget>(rcHit.transform);
						if (hParent == null || hParent != target)
							valid = false;
					}
					
					if (valid) {
						dot = currentDot;
						newTarget = target;					
					}
				}
				
				// Targets in the band that are behind the player are dropped from the list for good,
				// since targets subscribe only once.
				if (currentDot < 0 || deltaMag < minSqrDistance)
					targets.RemoveAt(i);
			}
		}
		
		if (bestTarget != null && bestTarget != newTarget)
			bestTarget.Deselect();
		
		if (newTarget != null)
			newTarget.Select();
		
		bestTarget = newTarget;
	}
	
	/// <summary>
	/// Removes destroyed objects that never called Unsubscribe; Unity's overloaded == makes them
	/// equal null.
	/// </summary>
	void CullTargets () {
		for(int i = targets.Count-1; i >= 0; i--)
			if (targets[i] == null)
				targets.RemoveAt(i);
	}
}
