using UnityEngine;

/// <summary>
/// Vignette image effect whose strength (effectStrength, fadable) the heat vision pulses.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class MappedVignetting : FadableImageEffect
{
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Strength", effectStrength);
		Graphics.Blit(source, destination, material);
	}
}
