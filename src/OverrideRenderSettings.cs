/*
 * Copies fog, ambient light and an optional skybox from an inspector-edited settings block into
 * Unity's global RenderSettings on Awake, so each scene can carry its own look.
 */
using UnityEngine;

[System.Serializable]
public class CustomRenderSettings  
{
	public bool fog  = true;
	public Color fogColor;
	public FogMode fogMode = FogMode.Exponential;
	public float fogDensity = 0.0015f;
	/// <summary>
	/// Start and end distances apply only with Linear fog; density is used by the exponential
	/// modes.
	/// </summary>
	public float linearFogStart = 300;
	public float linearFogEnd = 600;

	public Color ambientLight;
	
	public Material skyboxMaterial;
	
	
}
public class OverrideRenderSettings : MonoBehaviour {
	

	#region "Editor Localized Variables" 
	public CustomRenderSettings renderSettings = new CustomRenderSettings();
	#endregion

	//TAke for sure of the ordering
	public void Awake()
	{		
		RenderSettings.fog = this.renderSettings.fog;
		RenderSettings.fogColor = this.renderSettings.fogColor;
		RenderSettings.fogMode = this.renderSettings.fogMode;
		RenderSettings.fogDensity = this.renderSettings.fogDensity;
		RenderSettings.fogStartDistance = this.renderSettings.linearFogStart;
		RenderSettings.fogEndDistance = this.renderSettings.linearFogEnd;
		
		RenderSettings.ambientLight = this.renderSettings.ambientLight;
		// A null skybox leaves the current one in place, while every fog and ambient value is
		// overwritten.
		if (this.renderSettings.skyboxMaterial != null) RenderSettings.skybox = this.renderSettings.skyboxMaterial;
	}
	
}
