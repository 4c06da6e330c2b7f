using UnityEngine;
using System.Collections;

public class ShieldControl : MonoBehaviour
{
	private const float SHIELD_DURATION = 5.0f;
	
	public GameObject shieldOb;	//the shield itself
	public Renderer[] shieldRenderers;	//shield renderers including children
	public bool shieldActive { get; private set; }	//is it currently being used
	private IEnumerator fadeOut;	//the running fade-out, if any
	
	void Start()
	{
		shieldActive = false;
		StopShieldFX ();
	}

	/// <summary>
	/// Calling again while active restarts the full duration; the fade-in replays only when the
	/// shield was fading out.
	/// </summary>
	public void EnableShield()
	{
		if(shieldActive)
			StopCoroutine ("DoShield");
		if (fadeOut != null)
			StopCoroutine (fadeOut);
		
		if (!shieldActive || fadeOut != null) {
			fadeOut = null;
			DoShieldFX ();
			StartCoroutine (FadeShieldFX (true, 0.5f));
		}
		
		StartCoroutine("DoShield");
	}
	
	/// <summary>
	/// Lasts SHIELD_DURATION seconds plus a 0.5 second fade-out, and counts as active through the
	/// fade.
	/// </summary>
	IEnumerator DoShield()
	{
		shieldActive = true;
		for (var t = new Timer(SHIELD_DURATION); t; )
			yield return null;

		yield return StartCoroutine (fadeOut = FadeShieldFX (false, 0.5f));
		fadeOut = null;
		StopShieldFX ();
		shieldActive = false;
	}

	IEnumerator FadeShieldFX (bool fadeIn, float duration) {
		for (var t = new Timer(duration); t; ) {
			float fadeValue;
				
			if (fadeIn)
				fadeValue = Mathf.Lerp(0.0f, 1.0f, t.progress);
			else
				fadeValue = Mathf.Lerp(1.0f, 0.0f, t.progress);
			
			// Reading material makes a per-renderer material instance, so each renderer fades on
			// its own.
			foreach (Renderer r in shieldRenderers) {
				Color c = r.material.color;
				c.a = fadeValue;
				r.material.color = c;
			}
		
			yield return null;
		}
	}
	
	void DoShieldFX() {
		foreach (Renderer r in shieldOb.GetComponentsInChildren<Renderer>())
			r.enabled = true;
		
		foreach (Light l in shieldOb.GetComponentsInChildren<Light>())
			l.enabled = true;	
	}
	
	void StopShieldFX() {
		foreach (Renderer r in shieldOb.GetComponentsInChildren<Renderer>())
			r.enabled = false;
		
		foreach (Light l in shieldOb.GetComponentsInChildren<Light>())
			l.enabled = false;	
	}
}
