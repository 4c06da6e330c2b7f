using UnityEngine;

/// <summary>
/// Image effect that combines the detected edges with the camera image for the heat vision look.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class EdgeDetectCombine : ImageEffectBase
{
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
