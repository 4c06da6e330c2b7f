/*
 * Plays a list of camera shots in order on the shared CameraControl. Each shot's script is cut or
 * crossfaded onto its layer and held for shotDuration, and the layer is cleared after the last
 * shot. Black fades run as separate coroutines alongside the sequence. StopCutscene cancels the
 * sequence and the fades and clears the layer of the shot it was on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cutscene : MonoBehaviour
{
    public List<CameraShot> shots;

    public bool playing { get; private set; }

    public string cutsceneName;
    public bool CrossfadeOut = false;

    public float fadeOutTime = 0.2f;

    /// <summary>
    /// The index of the shot being played, which StopCutscene reads to know which layer to clear.
    /// </summary>
    private int currentShot;

    public Coroutine Play()
    {
        return StartCoroutine("PlayImpl");
    }

    public void StopCutscene()
    {
        StopCoroutine("PlayImpl");
        
        CameraControl cc = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
        
        // At least one shot is expected; before any play, the layer comes from the first shot.
        cc.HardCut(null, shots[currentShot].layer);

        StopCoroutine("FadeInKaas");
        StopCoroutine("FadeOutKaas");

        playing = false;
    }

    System.Collections.IEnumerator PlayImpl()
    {
        playing = true;

        CameraControl cameraControl = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");

        for (int i = 0; i < shots.Count; i++)
        {
            currentShot = i;

            CameraScript script = shots[i].cameraScript;

            if (shots[i].cutType == CameraCutType.hardcut)
            {
                if (shots[i].startOnBlack)
                {
                    // The fade is started before the cut, so the screen is already black when the
                    // new script appears.
                    StartCoroutine("FadeInKaas", shots[i]);
                }
                yield return cameraControl.HardCut(script, shots[i].layer);
            }
            else
            {
                yield return cameraControl.CrossFade(script,
                                                     shots[i].cutDuration, shots[i].layer,
                                                     shots[i].easingType,
                                                     true);
            }

            if (shots[i].endOnBlack)
            {
                // This starts together with the shot wait below, so both measure from the same
                // moment.
                StartCoroutine("FadeOutKaas", shots[i]);
            }

            yield return new WaitForSeconds(shots[i].shotDuration);

            // Only the last shot clears its layer; earlier shots stay until the next shot's cut.
            if (i == shots.Count - 1)
            {
                if (CrossfadeOut)
                {
                    // The crossfade is not yielded, so playing turns false while it is still
                    // running.
                    cameraControl.CrossFade(null, fadeOutTime, shots[i].layer, EasingType.none, true);
                }
                else
                {
                    cameraControl.HardCut(null, shots[i].layer);
                }
            }
        }

        playing = false;
    }

    System.Collections.IEnumerator FadeInKaas(CameraShot shot)
    {
        float blackTime = shot.blackTimeStart;
        float fadeTime = shot.fadeTimeStart;

        FaderOnGUI.Maxxed();
        yield return new WaitForSeconds(blackTime);
        
        FaderOnGUI.FadeIn(fadeTime);
    }
    
    System.Collections.IEnumerator FadeOutKaas(CameraShot shot)
    {
        float blackTime = shot.blackTimeEnd;
        float fadeTime = shot.fadeTimeEnd;
        float shotDuration = shot.shotDuration;
        
        // This starts the fade early enough to end black before the shot does. The defaults 2 -
        // 0.1 - 0.5 give a 1.4 wait, a 0.5 fade, then 0.1 of black.
        float waitTime = shotDuration - blackTime - fadeTime;

        Timer t = new Timer(waitTime);

        while (t)
        {
            yield return null;
        }
        
        FaderOnGUI.FadeOut(fadeTime);

        t = new Timer(fadeTime);

        while (t)
        {
            yield return null;
        }

        FaderOnGUI.Maxxed();
    }
}
