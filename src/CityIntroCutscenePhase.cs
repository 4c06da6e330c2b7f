/*
 * Runs the city intro cutscene as a level phase. On activation it plays the cutscene and,
 * alongside it, a timed sequence of animations, slow motion, sounds, particles and camera shakes.
 * It then destroys the cutscene object and marks the phase completed. A second coroutine lets
 * Space skip everything at any point, stopping the sequence and removing the time modifier this
 * phase added.
 */
using UnityEngine;
using System.Collections;


public class CityIntroCutscenePhase : LevelPhase {

	public Cutscene cut;
	public Animation playerAnim;
	public Animation cameraAnim;
	public AudioPlayer player;
	public AudioAsset loadSound;
	public AudioAsset boomSound;
	public ParticleSystem[] dustFX;
	public ParticleSystem takeOffBlast;
	public GameObject cutsceneObject;
	public DepthOfField34 dof;
	public Renderer decal;
	public ParticleNudger nudger;
	private CameraShaker _camShaker;

	CameraShaker camShaker {
		get {
			// The shaker is found and registered with CameraControl as an additive camera only
			// once, on first use.
			if (_camShaker == null) {
				GameObject camSys = GameObject.FindWithTag ("CameraSystem");
				CameraControl control = camSys.GetComponentInChildren<CameraControl> ();
				_camShaker = camSys.GetComponentInChildren<CameraShaker> ();
				control.AddAdditiveCamera (_camShaker);
			}
			return _camShaker;
		}
	}


	public override void Initialize () {
		base.Initialize ();		
	}
				
	public override void OnActivate () {
		StartCoroutine(DoPhase());
		StartCoroutine(WaitForSkip());
	}
	
	public override void OnCompleted () {
		base.OnCompleted();
		TimeManager.RemoveTimeModifier(this);
	}
	
	IEnumerator WaitForSkip() {
		while(true) {
			if (Input.GetKeyDown(KeyCode.Space)) {
				cut.StopCutscene();				
				// Stops DoStuff and the DoSlowDown it started, which would re-add the slow motion.
				StopAllCoroutines();
				TimeManager.RemoveTimeModifier(this);
				Destroy(cutsceneObject);
				// Setting completed runs the base LevelPhase completion, which calls OnCompleted
				// and activates the unlocked phases.
				completed = true;
			}
			yield return null;
		}
	}
	
	IEnumerator DoPhase() {
		StartCoroutine("DoStuff");
		// Waits on whatever cut.Play returns, then one more second before finishing.
		yield return cut.Play();
		yield return new WaitForSeconds(1f);
		Destroy(cutsceneObject);
		completed = true;
	}

	IEnumerator DoSlowDown(float duration, float targetTimeScale) {
		Timer t = new Timer(duration);
		while (t) {
			// Moves the time modifier from 1 toward the target: with targetTimeScale 0.35, halfway
			// through it is 0.675.
			float timeVal = Mathf.Lerp(1f, targetTimeScale, t.progress);
			TimeManager.AddTimeModifier(this, timeVal);
			yield return null;
		}
	}
	
	IEnumerator DoStuff() {		
		playerAnim.Play("Take_off_Idle");
		playerAnim.Play("Cape_idle");
		
		yield return new WaitForSeconds(5f);

		playerAnim.Play("Take_off");
		playerAnim.CrossFade("Cape_start");
		yield return new WaitForSeconds(1f);
		// Starts 6 seconds into the sequence; DoStuff removes the modifier 1.6 seconds after this
		// point.
		StartCoroutine(DoSlowDown(1f, 0.35f));
		nudger.StartNudging();
		yield return new WaitForSeconds(.8f);
		player.PlayAsset(loadSound);
		camShaker.SmoothShake(2f, 80, 2.6f);
		foreach (ParticleSystem s in dustFX) {
			s.Play();
			StartCoroutine(FadeInDust(s , .5f));
		}
		cameraAnim.Play();
		yield return new WaitForSeconds(.8f);
		TimeManager.RemoveTimeModifier(this);
		yield return new WaitForSeconds(.35f);
		Destroy(cameraAnim.gameObject);
		player.Stop();
		player.PlayAsset(boomSound);
		takeOffBlast.Play();
		camShaker.Shake(5f, 5, .75f);
		decal.enabled = true;
		yield return new WaitForSeconds(.35f);
		camShaker.Shake(5f, 7, .75f);
	}

	IEnumerator FadeInDust(ParticleSystem sys, float fadeTime) {
		Timer t = new Timer(fadeTime);
		while(t) {
			sys.startColor = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), t.progress);
			yield return null;
		}
	}
}
