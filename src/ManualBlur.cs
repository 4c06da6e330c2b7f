/*
 * Blurs a texture by blitting it into two temporary buffers a quarter of its width and height.
 * Four-tap cone blits then go back and forth between those buffers, with the tap offset widening
 * each iteration, and the last result is blitted to destination. Materials are cached per shader
 * in a static dictionary and reused across calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ManualBlur
{
    private static Dictionary<Shader, Material> coneTapMaterials = new Dictionary<Shader, Material>();
	// Performs one blur iteration.
	public static void FourTapCone(Texture source, RenderTexture dest, int iteration, float blurSpread, Material coneTapMat)
	{
		// The tap offset widens with each pass; with a spread of 0.5, iteration 0 uses 0.5 and
		// iteration 1 uses 1.0.
		float off = 0.5f + iteration * blurSpread;
		Graphics.BlitMultiTap(source, dest, coneTapMat,
			new Vector2(-off, -off),
			new Vector2(-off, off),
			new Vector2( off, off),
			new Vector2( off, -off)
		);
	}

	// Downsamples the texture to a quarter resolution.
	private static void DownSample4x(Texture source, RenderTexture dest, Material coneTapMat)
	{
        // The size reduction comes from dest being smaller; the four taps one unit out average the
        // neighbourhood while shrinking.
        float off = 1f;
        Graphics.BlitMultiTap(source, dest, coneTapMat,
            new Vector2(-off, -off),
            new Vector2(-off, off),
            new Vector2( off, off),
            new Vector2( off, -off)
        );
	}

    static private Material GetConeTapMaterial(Shader s)
    {
        if(!coneTapMaterials.ContainsKey(s))
        {
            coneTapMaterials.Add(s, new Material(s));
        }
        return coneTapMaterials[s];
    }

	public static void Blur (Texture source, RenderTexture destination, int iterations, float blurSpread, Shader coneTapShader, float multiplier = 1.0f)
	{
		// We are holding two render textures in memory just in case.
		RenderTexture buffer = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);
		RenderTexture buffer2 = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);

        Material coneTapMat = GetConeTapMaterial(coneTapShader);
        coneTapMat.SetFloat("_Multiplier", multiplier);



        // Copy source to the 4x4 smaller texture.
		DownSample4x (source, buffer, coneTapMat);

		// Blur the small texture
		bool oddEven = true;
		// Passes alternate direction, buffer to buffer2 and back, so no blit reads the texture it
		// is writing.
		for(int i = 0; i < iterations; i++)
		{
			if( oddEven )
				FourTapCone (buffer, buffer2, i, blurSpread, coneTapMat);
			else
				FourTapCone (buffer2, buffer, i, blurSpread, coneTapMat);
			oddEven = !oddEven;
		}
		// A true flag means an even number of passes, so the latest result is in buffer; with zero
		// iterations that is the downsampled copy, and with one iteration the flag is false and
		// buffer2 holds the result.
		if( oddEven )
			Graphics.Blit(buffer, destination);
		else
			Graphics.Blit(buffer2, destination);

		// Both temporaries are returned to the pool on every call.
		RenderTexture.ReleaseTemporary(buffer);
		RenderTexture.ReleaseTemporary(buffer2);
	}
}
