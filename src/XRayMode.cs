/*
 * Special power that switches to an x-ray view for a while. Use starts UseXray unless a boss is
 * present. UseXray flashes the white fader and blends a low-pass filter and a heartbeat into the
 * audio. It then disables normalScripts and enables xrayScripts for duration seconds, after which
 * DoDeactivate reverses each step. The xraying flag stays true from the first flash until the
 * final fade completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class XRayMode : SpecialPower
{
    public List<Behaviour> normalScripts;
    public List<Behaviour> xrayScripts;

    public bool xraying { get { return _xraying; } } private bool _xraying = false;
    
    /// <summary>
    /// Exposes the same flag as xraying.
    /// </summary>
    public bool usingXray { get { return _xraying; } }

    public float duration = 5;
    public AudioLowPassFilter lowPass;
    public float maxCutoffFrequency = 5000;
    public float targetCutoffFrequency = 1500;
    public float targetResonanceQ = 3;

    public AudioAsset heartbeat;
    public AudioAsset effectIn;
    public AudioAsset effectOut;
    public AudioPlayer heartbeatPlayer;
	
	protected override void OnBossArrived()
    {
    }
	
	protected override void OnBossLeft()
    {
    }

    public bool Use()
    {
        // Refuses while a boss is present, and the caller learns of this from the false return.
        if (bossPresent)
        {
            Debug.Log("Sorry, can't do XRay! Boss present...");
            return false;
        }

        StartCoroutine("UseXray");
        return true;
    }
	
	IEnumerator UseXray()
	{
        _xraying = true;

        FaderOnGUI.color = Color.white;
        yield return FaderOnGUI.FadeOut(0.1f);
        
        // Started without waiting, so the half-second filter blend overlaps the rest of the
        // activation.
        StartCoroutine("BlendInLowPass");
		yield return new WaitForSeconds(0.05f);
		
        AudioPlayer.Blast(effectIn, Camera.main.transform.position);
        heartbeatPlayer.PlayAsset(heartbeat);
        EnableXray();
        // Not awaited: the duration timer starts while the fader is still fading in.
        FaderOnGUI.FadeIn(0.1f);

        Timer t = new Timer(duration);
        while(t)
        {
            yield return null;
        }
		
        yield return StartCoroutine("DoDeactivate");
	}
	
	IEnumerator DoDeactivate()
	{
        FaderOnGUI.Clear();
        FaderOnGUI.color = Color.white;
		yield return FaderOnGUI.FadeOut(0.05f);
		
        heartbeatPlayer.Stop();
        AudioPlayer.Blast(effectOut, Camera.main.transform.position);
        // The scripts swap back between a FadeOut and a FadeIn, mirroring the activation.
        DisableXray();
        
        Timer t = new Timer(0.05f);
        while(t)
        {
            yield return null;
        }
        
        StartCoroutine("BlendOutLowPass");
        
		yield return FaderOnGUI.FadeIn(0.1f);
		
        // Returns the fader to black after both flashes used white.
        FaderOnGUI.color = Color.black;
        
		_xraying = false;
		GameEvents.instance.XRayDeactivated.Invoke();
	}

    IEnumerator BlendInLowPass()
    {
        Timer t = new Timer(0.5f);

        // The filter is reset to Q 1 and the maximum cutoff before it is enabled, then over 0.5 s
        // the defaults move the cutoff from 5000 to 1500 Hz and Q from 1 to 3.
        lowPass.lowpassResonaceQ = 1;
        lowPass.cutoffFrequency = maxCutoffFrequency;
        lowPass.enabled = true;

        while(t)
        {
            lowPass.cutoffFrequency = Mathf.Lerp(maxCutoffFrequency, targetCutoffFrequency, t.progress);
            lowPass.lowpassResonaceQ = Mathf.Lerp(1, targetResonanceQ, t.progress);
            yield return null;
        }

        lowPass.cutoffFrequency = targetCutoffFrequency;
        lowPass.lowpassResonaceQ = targetResonanceQ;
    }

    IEnumerator BlendOutLowPass()
    {
        Timer t = new Timer(0.5f);

        // Starts from the filter's current values rather than from the blend-in targets.
        float srcCutoff = lowPass.cutoffFrequency;
        float srcQ = lowPass.lowpassResonaceQ;
        
        while(t)
        {
            lowPass.cutoffFrequency = Mathf.Lerp(srcCutoff, maxCutoffFrequency, t.progress);
            lowPass.lowpassResonaceQ = Mathf.Lerp(srcQ, 0, t.progress);
            yield return null;
        }

        lowPass.cutoffFrequency = maxCutoffFrequency;
        lowPass.lowpassResonaceQ = 1;
        lowPass.enabled = false;
    }
    
	void EnableXray()
	{
		// XRayActivated fires before the scripts are swapped.
		GameEvents.instance.XRayActivated.Invoke();

		for(int i = 0; i < normalScripts.Count; i++)
		normalScripts[i].enabled = false;
		
		for(int i = 0; i < xrayScripts.Count; i++)
		xrayScripts[i].enabled = true;
	}
	
	void DisableXray()
	{
        for(int i = 0; i < normalScripts.Count; i++)
		normalScripts[i].enabled = true;
		
		for(int i = 0; i < xrayScripts.Count; i++)
		xrayScripts[i].enabled = false;
    }
}
