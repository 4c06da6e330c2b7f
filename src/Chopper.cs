/*
 * Runs a helicopter boss attack. A forward or sideways signal picks an attack behaviour, places
 * the chopper ahead of the player and waits until it is in range. On arrival it raises bossArrived
 * and fires a barrage of four missiles, alternating between two launchers. The first barrage also
 * plays a slowed camera cutscene that ends by starting the chosen behaviour; later barrages only
 * show a warning. bossLeft fires when the barrage ends or when the player finishes.
 */
using UnityEngine;
using System.Collections;

public class Chopper : MonoBehaviour
{
	private const float CHOPPER_ALT = 300;
	private const float CHOPPER_APPROACH = 1500;

	private const float TRIGGER_DISTANCE = 900;

	private Transform _trans;
	private Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}
	
	public GameObject missilePrefab;
	private RoadTraveller _traveller;

	private bool _altFire;

	public Transform launcher1, launcher2;
	public Transform viewFromStraight;
	public Transform viewFrom;
	
	public AudioPlayer RotorPlayer;
	public AudioAsset RotorAudio;
	public AudioAsset panStartSound;
	public AudioAsset panEndSound;
	public AudioAsset slowChopper;

	public ChopperBehaviour forwardBehaviour;
	public ChopperBehaviour sideBehaviour;
	private ChopperBehaviour attackBehaviour;

	private RoadTraveller traveller
	{
		get
		{
			if (_traveller == null)
			{
				_traveller = Hierarchy.GetComponentWithTag<RoadTraveller>("Player");
			}
			return _traveller;
		}
	}

	private Transform _target;
	/// <summary>
	/// Returns the PickupTarget's target found under the player, or null while no tagged player
	/// exists.
	/// </summary>
	public Transform target
	{
		get
		{
			if (traveller == null)
			{
				return null;
			}
			
			return traveller.GetComponentInChildren<PickupTarget>().target;
		}
	}
	
	/// <summary>
	/// Cleared after the first barrage, so the cutscene plays once per chopper; later barrages only
	/// show the notifier.
	/// </summary>
	private bool firstTime = true;
	private void Start()
	{
		GameEvents.instance.signalChopperForwards.Subscribe(HandleCallChopperForwards);
		GameEvents.instance.signalChopperSideways.Subscribe(HandleCallChopperSideways);
		GameEvents.instance.playerFinished.Subscribe(HandlePlayerFinished);

		ResetChopper();
	}
	
	private void HandlePlayerFinished()
	{
		ResetChopper();
		// Coroutines are stopped before UndoCutscene because the cutscene's revert loop re-adds
		// the time modifier every frame and would otherwise restore the slow-down.
		StopAllCoroutines();
		UndoCutscene();
		GameEvents.instance.bossLeft.Invoke();
	}
	
	/// <summary>
	/// A cutscene stopped midway leaves its slow-down and camera blend; both are undone here.
	/// </summary>
	private void UndoCutscene()
	{
		TimeManager.RemoveTimeModifier(this);
		CamSwitcher camSwitcher = traveller.GetComponent<CamSwitcher>();
		// A string StopCoroutine only stops a coroutine started on camSwitcher under that same
		// name.
		camSwitcher.StopCoroutine("BlendToObjectImpl");
		camSwitcher.UndoBlend();
	}
	
	private void HandleCallChopperForwards()
	{
		attackBehaviour = forwardBehaviour;		
		ShowChopper();		
	}
	
	private void HandleCallChopperSideways()
	{
		attackBehaviour = sideBehaviour;
		ShowChopper();
	}
	
	private void ShowChopper()
	{
		ResetChopper();
		// Stops any running approach, barrage or cutscene so a new signal restarts the sequence
		// cleanly; the cutscene's slow-down and camera blend are undone.
		StopAllCoroutines();
		UndoCutscene();
		
		transform.LookAt(traveller.transform);
		this.transform.Rotate(25, 0, 0);
		InitializePosition();

		this.StartCoroutine("WaitUntilInRange");		
	}
	
	/// <summary>
	/// 810000 is 900 squared and is compared against a squared distance with height flattened out,
	/// so the loop ends once the chopper is within 900 units horizontally. The distance is checked
	/// once per frame.
	/// </summary>
	private IEnumerator WaitUntilInRange()
	{
		float maxSqrDist = 810000;
		float sqrDist = float.PositiveInfinity;
		
		do
		{
			sqrDist = (trans.position - traveller.position).FlattenY().sqrMagnitude;
			yield return null;
		
		} while (sqrDist > maxSqrDist);
		
		GameEvents.instance.bossArrived.Invoke();
		yield return null;
		StartCoroutine("FireBarrage");
		yield break;
	}
	
	/// <summary>
	/// Plays panEndSound when the timer runs out; the cutscene starts this 1.7 s into its second
	/// camera blend.
	/// </summary>
	private IEnumerator PlaySoundAfter(float time)
	{
		Timer timer = new Timer(time, true);
		while (timer)
			yield return null;
		AudioPlayer.Blast(panEndSound);
	}
	
	/// <summary>
	/// Slows time to 0.02 and blends the camera to the straight view, then to the side view while a
	/// missile warning shows. It cuts back with a quick fade, turning the main camera to
	/// viewFromStraight's forward, then eases time back before starting the attack behaviour.
	/// </summary>
	private IEnumerator ChopperCutscene()
	{
		TimeManager.AddTimeModifier(this, 0.02f);
		// Reads the cached field directly; the traveller getter has already filled it during
		// ShowChopper and WaitUntilInRange.
		_traveller.input.ResetVelocities();
		AudioPlayer.Blast(panStartSound);
		yield return traveller.GetComponent<CamSwitcher>().BlendToObject(viewFromStraight, 1f, CamSwitcher.ZoomType.zoomA);
		this.RotorPlayer.PlayAsset(slowChopper);
		var handle = Hierarchy.GetComponentWithTag<Notification>("Notification").Notify("notifier_title","notifier_missilewarning");
		StartCoroutine(PlaySoundAfter(1.7f));
		yield return traveller.GetComponent<CamSwitcher>().BlendToObject(viewFrom, 3f, CamSwitcher.ZoomType.zoomB);
		handle.Stop();
		yield return FaderOnGUI.FadeOut(0.05f);
		Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem").mainCamera.transform.forward = this.viewFromStraight.forward;
		traveller.GetComponent<CamSwitcher>().UndoBlend();
		yield return FaderOnGUI.FadeIn(0.05f);

		// The modifier is re-added each frame with the timer's progress, so the slow-down eases
		// out over 0.5 s before it is removed.
		Timer reverter = new Timer(0.5f, true);
		while (reverter)
		{
			TimeManager.AddTimeModifier(this, reverter.progress);
			yield return null;
		}
		
		TimeManager.RemoveTimeModifier(this);
		
		this.RotorPlayer.PlayAsset(RotorAudio);
		attackBehaviour.StartBehaviour();
		yield break;
	}
	
	private void InitializePosition()
	{
		Transform newTransform = transform;
		// Places the chopper 1500 units ahead of the player's line position along the player's
		// forward, lifted 25 units along the player's up.
		newTransform.position = traveller.linePos + traveller.transform.forward * CHOPPER_APPROACH;
		newTransform.position += traveller.transform.up*25;
		
		newTransform.LookAt(traveller.transform);
	}

	/// <summary>
	/// Timeline as counted by WaitForSeconds: one missile at 0, the cutscene or notifier at 0.5,
	/// missiles at 1.75, 2.25 and 2.75, and bossLeft at 4.75.
	/// </summary>
	private IEnumerator FireBarrage()
	{
		FireMissile();
		yield return new WaitForSeconds(0.5f);
		if (firstTime)
		{
			StartCoroutine("ChopperCutscene");
			firstTime = false;
		}
		else
		{
			StartCoroutine("JustShowNotifier");
		}
		yield return new WaitForSeconds(1.25f);
		FireMissile();
		yield return new WaitForSeconds(0.5f);
		FireMissile();
		yield return new WaitForSeconds(0.5f);
		FireMissile();
		yield return new WaitForSeconds(2.0f);
		GameEvents.instance.bossLeft.Invoke();
		yield break;
	}

	/// <summary>
	/// Shows the missile warning for 3 seconds without any camera or time change.
	/// </summary>
	private IEnumerator JustShowNotifier()
	{
		Notification.NotificationHandle handle = Hierarchy.GetComponentWithTag<Notification>("Notification").Notify("notifier_title", "notifier_missilewarning");
		yield return new WaitForSeconds(3f);
		handle.Stop();
		yield break;
	}
	
	private void ResetChopper()
	{
		trans.rotation = Quaternion.Euler(0, 0, 0);
	}

	public void FireMissile()
	{
		GameObject missile = (GameObject)Instantiate(missilePrefab, transform.position, transform.rotation);
		
		// alternate between the two launchers
		Transform launcher = _altFire? launcher1 : launcher2;
		missile.transform.position = launcher.position;
		missile.transform.forward = launcher.forward;
		
		Projectile projectile = missile.GetComponentInChildren<Projectile>();
		// Called right after Instantiate, so the Awake subscribers on the projectile's modules get
		// the target before its Start launches it.
		projectile.AssignTarget(traveller.gameObject);
		
		// toggle firing
		_altFire = !_altFire;
	}

}
