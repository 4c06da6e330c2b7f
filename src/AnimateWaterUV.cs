/*
 * Scrolls this object's main texture and bump map independently, each at its own speed per second,
 * so the two layers drift against each other. The renderer is taken from this object in Start.
 */
using UnityEngine;

public class AnimateWaterUV : MonoBehaviour
{
	private   Renderer      r;
	public    Vector2       mainSpeed;
	public    Vector2       bumpSpeed;
	private   Vector2       offset;
	private   Vector2       bumpOffset;

	void Start()
	{
		if (r == null)
		{
			r = renderer;
		}

		if (renderer != null)
		{
			offset = r.material.GetTextureOffset("_MainTex");
		}
	}

	void Update()
	{
        if(r == null)
        {
            return;
        }

        bumpOffset += bumpSpeed * Time.deltaTime;
        // Wrapped with % 1 like the main offset, so both values stay within (-1, 1).
        bumpOffset = new Vector2(bumpOffset.x % 1, bumpOffset.y % 1);

		offset += mainSpeed * Time.deltaTime;
		offset = new Vector2(offset.x % 1, offset.y % 1);

		if(r != null)
		{
			r.material.SetTextureOffset ("_MainTex", offset);
			r.material.SetTextureOffset ("_BumpMap", bumpOffset);
		}
	}
}
