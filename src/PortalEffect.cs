/*
 * Composites the views seen through portals onto this camera's image. Renderers subscribe together
 * with a connected camera. Each frame, a hidden helper camera that copies this camera's lens
 * renders each portal's object on the mask layer to build a mask. The connected camera is then
 * rendered into a temporary texture. A blend shader lays the connected view over the running image
 * wherever the mask alpha is set, with one blit per portal chained from source to destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class PortalEffect : MonoBehaviour
{
	public LayerMask mask;

    private class PortalGeometry
    {
        public Renderer ren;
        public Camera camera;
        public Transform trans;
        public GameObject go;

        public PortalGeometry(Renderer r, Transform t, GameObject g, Camera cam)
        {
            ren = r;
            trans = t;
            go = g;
            camera = cam;
        }
    }

    List<PortalGeometry> portalGeos = new List<PortalGeometry>();

    public void Subscribe(Renderer r, Camera connectedCamera)
    {
        portalGeos.Add(new PortalGeometry(r, r.transform, r.gameObject, connectedCamera));
    }

    /// <summary>
    /// Removes only one entry, the last one found for r; any other entries for the same renderer
    /// remain.
    /// </summary>
    public void Unsubscribe(Renderer r)
    {
        PortalGeometry toDelete = null;
        foreach(PortalGeometry pG in portalGeos)
        {
            if(pG.ren == r)
                toDelete = pG;
        }
        if(toDelete != null)
            portalGeos.Remove(toDelete);
    }

    Camera portalCam;
    /// <summary>
    /// The fixed-function pass takes the main texture's colour with the mask's alpha, then blends
    /// toward the connected camera's image by that alpha: mask alpha 1 shows the portal view, and 0
    /// keeps the original.
    /// </summary>
    const string blendShaderText = @"
		Shader ""Hidden/Add""
		{
			Properties
			{
				_MainTex	(""Base (RGB)"",	2D)	= ""white"" { }
				_BlendTex	(""Base (RGB)"",	2D)	= ""white"" { }
				_MaskTex	(""Add (RGB)"",		2D)	= ""white"" { }
			}
			
			Category
			{
				Lighting Off
				Fog {Mode Off}

				SubShader
				{
					Pass
					{
						SetTexture [_MainTex]
						{
							Combine texture
						} 
						SetTexture [_MaskTex]
						{
							Combine previous, texture
						} 
						SetTexture [_BlendTex]
						{
							Combine texture lerp(previous alpha) previous
						} 
					}
				} 
			}
		}		
	";

	Material _addMaterial;
	Material addMaterial
	{
		get
		{
			if(_addMaterial == null)
			{
                // The material is built directly from the shader text above.
                _addMaterial = new Material(blendShaderText);
				_addMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return _addMaterial;
		}
	}

	void Awake()
	{
        // The helper sits at zero local offset under this object, so it views from the same
        // position and rotation.
        var portal = new GameObject("Portal Helper Camera");
        portal.transform.parent = this.transform;
        portalCam = portal.AddComponent<Camera>();
        portalCam.enabled = false; // rendered by hand into a temporary, never on its own
        portalCam.backgroundColor = Color.clear;
        portalCam.clearFlags = CameraClearFlags.SolidColor;

        portalCam.transform.localPosition = Vector3.zero;
        portalCam.transform.localRotation = Quaternion.identity;
        portalCam.transform.localScale = Vector3.one;
    }
	
	void Update()
    {
        // The lens is copied every frame so the mask lines up with what this camera sees.
        portalCam.fieldOfView = this.camera.fieldOfView;
        portalCam.nearClipPlane = this.camera.nearClipPlane;
        portalCam.farClipPlane = this.camera.farClipPlane;
        portalCam.aspect = this.camera.aspect;
    }

	/// <summary>
	/// Chains blits: step 0 reads source, the last step writes destination, and steps in between
	/// alternate between temp and temp2, so no blit reads its own output. With 3 portals the chain is
	/// source to temp to temp2 to destination.
	/// </summary>
	private RenderTexture GetBuffer(RenderTexture source, RenderTexture temp, RenderTexture temp2, RenderTexture destination, int cur, int cnt)
	{
		// With a single portal this goes straight from source to destination; the cur == cnt check
		// comes before the parity test so the last step always writes destination.
		if(cur == 0)
			return source;
		if(cur == cnt)
			return destination;
		if(cur % 2 == 1)
			return temp;
		else
			return temp2;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
        // With no subscribed portals the scene goes to destination unchanged.
        if (portalGeos.Count == 0)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // The helper sees only the mask layers against a clear background, so only the portal
        // object leaves alpha in its output.
        portalCam.cullingMask = mask;
		portalCam.targetTexture = RenderTexture.GetTemporary (Screen.width, Screen.height);

		RenderTexture temp  = RenderTexture.GetTemporary (Screen.width, Screen.height);
		RenderTexture temp2 = RenderTexture.GetTemporary (Screen.width, Screen.height);

        for (int i = 0; i < portalGeos.Count; i++)
		{
            Camera camera = portalGeos[i].camera;
            GameObject go = portalGeos[i].go;
			
			int oldLayer = go.layer;
			// The portal object is moved into the layer given by mask.ToLayerNumber() just for
			// this render, so that the helper camera sees it.
			go.layer = mask.ToLayerNumber();
			

            portalCam.Render();// here the magic will happen
			
			addMaterial.SetTexture("_MaskTex", portalCam.targetTexture);
            RenderTexture oldTarget = camera.targetTexture;
            // The connected camera renders into a temporary texture that is used as the blend
            // texture; its own target is kept and restored afterwards.
            camera.targetTexture  = RenderTexture.GetTemporary (Screen.width, Screen.height);
            camera.Render();
			addMaterial.SetTexture("_BlendTex", camera.targetTexture);
			Graphics.Blit(GetBuffer(source, temp, temp2, destination, i, portalGeos.Count), GetBuffer(source, temp, temp2, destination, i+1, portalGeos.Count), addMaterial);
			// The connected camera gets its own target back once the temporary is released.
			RenderTexture.ReleaseTemporary (camera.targetTexture);
			camera.targetTexture = oldTarget;

			// Restoring the layer leaves the object's normal rendering unaffected.
			go.layer = oldLayer;
		}
		
		// The helper target and both chain buffers are released only after every portal has been
		// blended.
		RenderTexture.ReleaseTemporary (portalCam.targetTexture);
		RenderTexture.ReleaseTemporary (temp);
		RenderTexture.ReleaseTemporary (temp2);
	}
}
