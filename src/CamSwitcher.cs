/*
 * Drives the shared camera rig's overlay layers. At start it puts the close-up script on layer
 * 1000 and two zoom scripts on layers 2000 and 2001, finds those layers in the CameraControl's
 * list and sets their weights to 0. After that it changes only layer weights, through coroutines
 * started by name so that the opposite direction can stop them. The hit camera pairs its ramp with
 * a short far clip plane and a black background, and a boss arrival forces the normal plane
 * settings back. Start must run before any public method, since they use the cached layers and
 * cameras.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CamSwitcher : MonoBehaviour
{
    /// <summary>
    /// Holds the last requested hit-cam state; SetHitCam acts only when a request changes it.
    /// </summary>
    private bool usingHitCam;
	
    private CameraControl cc;

    private List<CameraLayer> camLayers;
    
    /// <summary>
    /// Start overwrites this with the camera's own far clip plane, so the inspector value is not
    /// the one that gets restored.
    /// </summary>
    public float regularFarclipDistance = 2000;
    public float closeFarclipDistance = 50;
    
    private Coroutine _crossing;

    private CameraLayer hitCamLayer;
    
    private CameraLayer zoomLayerA;
    private CameraLayer zoomLayerB;
    
    private CameraZoomToObject zoomCamA;
    private CameraZoomToObject zoomCamB;
    
    private Color regularCameraBackgroundColor;
    
    private Camera gameCam;

    public enum ZoomType { zoomA, zoomB }
    
    private void Start()
    {
		cc = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
		
        gameCam = cc.mainCamera;

        regularCameraBackgroundColor = gameCam.backgroundColor;
        
        cc.HardCut(cc.GetComponent<CameraCloseUp>(), 1000);

        // A and B are the first two CameraZoomToObject components in GetComponents order, and
        // fewer than two makes the indexing throw.
        CameraZoomToObject[] objs = cc.GetComponents<CameraZoomToObject>();
        zoomCamA = objs[0];
        zoomCamB = objs[1];
        
        cc.HardCut(zoomCamA, 2000);
        cc.HardCut(zoomCamB, 2001);
        
        regularFarclipDistance = gameCam.farClipPlane;
        
        camLayers = cc.layers;

        // Layers are matched by the same numbers used in the HardCut calls above; a number with no
        // matching layer leaves its field null.
        for (int i = 0; i < camLayers.Count; i++)
        {
            if (camLayers[i].layerNumber == 1000)
            {
                hitCamLayer = camLayers[i];
                hitCamLayer.weight = 0;
            }

            if (camLayers[i].layerNumber == 2000)
            {
                zoomLayerA = camLayers[i];
                zoomLayerA.weight = 0;
            }
            
            if (camLayers[i].layerNumber == 2001)
            {
                zoomLayerB = camLayers[i];
                zoomLayerB.weight = 0;
            }

        }
        
        GameEvents.instance.bossArrived.Subscribe(OnBossArrived);
        GameEvents.instance.bossLeft.Subscribe(OnBossLeft);
    }

    private bool bossPresent;
    
    private void OnBossArrived()
    {
        bossPresent = true;
        // Puts back the normal far clip and background at once and cancels any pending far-clip
        // restore.
        ToNormalPlaneCam();
    }

    private void OnBossLeft()
    {
        bossPresent = false;
    }
    
    public Coroutine BlendToObject(Transform obj, float time, ZoomType type)
    {
        ZoomData d = new ZoomData();
        d.target = obj;
        d.time = time;
        d.type = type;

        // Unity passes only one argument to a coroutine started by name, so the three values
        // travel together in a ZoomData.
        return StartCoroutine("BlendToObjectImpl", d);
    }

    private struct ZoomData
    {
        public float time;
        public Transform target;
        public ZoomType type;
    }
    
    private IEnumerator BlendToObjectImpl(ZoomData d)
    {
        Timer t = new Timer(d.time, true);

        CameraZoomToObject zoomCam = d.type == ZoomType.zoomA ? zoomCamA : zoomCamB;

        CameraLayer zoomLayer = d.type == ZoomType.zoomA ? zoomLayerA : zoomLayerB;
        
        zoomCam.target = d.target;
        
        // The weight follows the timer's progress each frame and is then set to exactly 1, so the
        // zoom layer always ends fully on.
        while (t)
        {
            zoomLayer.weight = t.progress;

            yield return null;
        }

        zoomLayer.weight = 1;
    }
    
    private RoadTraveller _player;
    
    private RoadTraveller player
    {
        get
        {
            if (_player == null)
            {
                // The component is cached on first use; Unity's null check makes it search again
                // if the cached one was destroyed.
                _player = GetComponentInChildren<RoadTraveller>();
            }
            return _player;
        }
    }
    
    public void UndoBlend()
    {
        // Drops both zoom layers at once, with no ramp.
        zoomLayerA.weight = 0;
        zoomLayerB.weight = 0;
    }
    
    public void SetHitCam(bool on)
    {
        // Only the off-to-on change acts; repeated true calls do nothing.
        if (!usingHitCam && on)
        {
            usingHitCam = true;

            // While the shield is active the hit layer is not blended in, but the close plane
            // below is still applied.
            if (!player.shieldControl.shieldActive)
            {
                // Each direction stops the other coroutine first, so the two never fight over
                // hitCamLayer.weight.
                StopCoroutine("ToNormal");
                StartCoroutine("ToHitCam", 0.25f);
            }
            ToClosePlaneCam();
        }
        else if (usingHitCam && !on)
        {
            // Turning off always starts ToNormal, even if ToHitCam never ran; ToNormal fades from
            // whatever weight it finds, so a weight of 0 stays 0.
            usingHitCam = false;
            
            StopCoroutine("ToHitCam");
            StartCoroutine("ToNormal", 0.5f);
            
            ToNormalPlaneCam();
        }
    }
    
    private void ToClosePlaneCam()
    {
        gameCam.farClipPlane = closeFarclipDistance;
        gameCam.backgroundColor = Color.black;
        
        // Stopping and then starting restarts the short restore timer, so repeated hits keep the
        // near far clip until the timer runs out after the last one.
        StopCoroutine("RestoreFarClipPlane");
        StartCoroutine("RestoreFarClipPlane");
    }

    private void ToNormalPlaneCam()
    {
        gameCam.farClipPlane = regularFarclipDistance;
        gameCam.backgroundColor = regularCameraBackgroundColor;
        
        StopCoroutine("RestoreFarClipPlane");
    }

    private IEnumerator RestoreFarClipPlane()
    {
        Timer timer = new Timer(0.1f, true);

        while (timer)
        {
            yield return null;
        }
        // Only the far clip comes back here; the black background set with it stays until
        // ToNormalPlaneCam runs.
        gameCam.farClipPlane = regularFarclipDistance;
    }

    private IEnumerator ToHitCam(float dur)
    {
        Timer t = new Timer(dur);
        
        while (t)
        {
            hitCamLayer.weight = t.progress;
            yield return null;
        }
        hitCamLayer.weight = 1;
    }

    private IEnumerator ToNormal(float dur)
    {
        
        // A fixed 0.5 second hold comes before the fade, on top of the dur passed in.
        yield return new WaitForSeconds(0.5f);
        
        Timer t = new Timer(dur);

        // The start weight is read after the hold, so the fade starts from wherever the stopped
        // ToHitCam left it. Example: a weight of 0.6 at progress 0.5 gives Mathf.Lerp(0.6, 0, 0.5)
        // = 0.3.
        float startFrom = hitCamLayer.weight;
        
        while (t)
        {
            hitCamLayer.weight = Mathf.Lerp(startFrom, 0, t.progress);
            yield return null;
        }

        hitCamLayer.weight = 0;
    }
}
