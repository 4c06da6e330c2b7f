/*
 * Fades all of a renderer's materials to zero alpha over fadeTime, as coroutines started through
 * Coroutines.Run. DoFade first switches every material to a transparent shader found by name and
 * fades each from full alpha. DoFadeAlpha keeps the shaders and fades each material from its own
 * starting alpha.
 */
using System.Collections;
using UnityEngine;

public static class FadeOutObject
{
	public static Coroutine DoFade(Renderer renderer, float fadeTime)
	{
		return Coroutines.Run(SwitchShaderAndFade(renderer, fadeTime));
	}

	public static Coroutine DoFadeAlpha(Renderer renderer, float fadeTime)
	{
		return Coroutines.Run(Fade(renderer, fadeTime, true));
	}

	private static IEnumerator SwitchShaderAndFade(Renderer renderer, float fadeTime)
	{
		Shader fadableShader = Shader.Find("Transparent/DiffuseNonTextureAlpha");
		var mats = renderer.materials;
		foreach(Material mat in mats)
		{
			mat.shader = fadableShader;
		}
		renderer.materials = mats;

		yield return Coroutines.Run(Fade(renderer, fadeTime, false));
	}

	private static IEnumerator Fade(Renderer renderer, float fadeTime, bool useOriginalAlpha)
	{
		Material[] mats = renderer.materials;
		// Each material's alpha before the fade, read once so the fade does not compound.
		float[] alphas = System.Array.ConvertAll(mats, m => m.GetColor().a);
		var t = new Timer(fadeTime);
		// Stops once the timer ends or the renderer is destroyed; Mathf.Lerp clamps progress, so
		// alpha stays between originalAlpha and 0.
		while(t && renderer != null)
		{
			foreach(Material mat in mats)
			{
				float originalAlpha;
				if(useOriginalAlpha)
					originalAlpha = alphas[System.Array.IndexOf(mats, mat)];
				else
					originalAlpha = 1.0f;

				// Each material keeps its own RGB while fading.
				Color c = mat.GetColor();
				float a = Mathf.Lerp(originalAlpha, 0.0f, t.progress);
				mat.color = new Color(c.r, c.g, c.b, a);
			}
			renderer.materials = mats;
			yield return null;
		}
		yield return null;
	}

}
