/*
 * Camera image effect that writes the rendered frame into its own screen-sized render textures and
 * never to destination. Each frame it sets a replacement shader on the camera. It then either
 * copies the source image into edgeDetectResult or runs it through the edge-detect material, which
 * takes the three colours and the line thickness. When generateGlow is set, it also blurs the
 * edges into glowResult. Both textures are exposed as public properties.
 */
using UnityEngine;

public class EdgeDetectMeshLines : MonoBehaviour
{
	private const int PIET = 1;

	public float glowSpread = .5f;

	public Shader edgeDetectShader;
	public Shader replaceShader;
	public Shader blurConeTap;

	private Material _edgeDetectMaterial;

	public float lineThickness = 1.5f;

	public Color colorR;
	public Color colorG;
	public Color colorB;

	public bool generateGlow;

	/// <summary>
	/// Created on first use; HideAndDontSave keeps it out of the hierarchy and out of saved scenes.
	/// </summary>
	Material edgeDetectMaterial
	{
		get
		{
			if(_edgeDetectMaterial == null)
			{
				_edgeDetectMaterial = new Material(edgeDetectShader);
				_edgeDetectMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return _edgeDetectMaterial;
		}
	}

	RenderTexture _edgeDetectResult;
	/// <summary>
	/// Rebuilt whenever the screen size changes, destroying the old texture first so the GPU memory
	/// is freed.
	/// </summary>
	public RenderTexture edgeDetectResult
	{
		get
		{
			if(_edgeDetectResult == null || _edgeDetectResult.width != Screen.width / PIET || _edgeDetectResult.height != Screen.height / PIET)
			{
				if(_edgeDetectResult != null)
					DestroyImmediate(_edgeDetectResult);
				_edgeDetectResult = new RenderTexture(Screen.width / PIET, Screen.height / PIET, 0);
				_edgeDetectResult.hideFlags = HideFlags.HideAndDontSave;
			}
			return _edgeDetectResult;
		}
	}

	RenderTexture _glowResult;
	/// <summary>
	/// Returns null while generateGlow is off, which OnRenderImage uses to skip the blur.
	/// </summary>
	public RenderTexture glowResult
	{
		get
		{
			if(!generateGlow)
				return null;
			if(_glowResult == null || _glowResult.width != Screen.width / PIET || _glowResult.height != Screen.height / PIET)
			{
				if(_glowResult != null)
					DestroyImmediate(_glowResult);
				_glowResult = new RenderTexture(Screen.width / PIET, Screen.height / PIET, 0);
				_glowResult.hideFlags = HideFlags.HideAndDontSave;
			}
			return _glowResult;
		}
	}

	private Camera _replacementCam;
	private Camera replacementCam
	{
		get
		{
			if(_replacementCam == null)
				_replacementCam = this.camera;

			return _replacementCam;
		}
	}

	public bool renderColors;
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// An empty replacement tag makes the camera render every object with replaceShader.
		replacementCam.SetReplacementShader(replaceShader, string.Empty);
		if(renderColors)
		{
			Graphics.Blit(source, edgeDetectResult);
			Debug.Log("hoeba");
		}
		else
		{
			edgeDetectMaterial.SetColor("_ColorR", colorR);
			edgeDetectMaterial.SetColor("_ColorG", colorG);
			edgeDetectMaterial.SetColor("_ColorB", colorB);
			edgeDetectMaterial.SetFloat("_LineThickness", lineThickness);

			Graphics.Blit(source, edgeDetectResult, edgeDetectMaterial);

			// A single blur iteration with glowSpread as the tap spread.
			if(glowResult != null)
				ManualBlur.Blur(edgeDetectResult, glowResult, 1, glowSpread, blurConeTap);

		}
	}
}
