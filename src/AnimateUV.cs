/*
 * Scrolls the assigned renderer's main texture at speed units per second, starting from the offset
 * the material already had.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour
{
	public Renderer     renderer;
	private Vector2     offset;
	public Vector2      speed;

	void Start()
	{
		if (renderer != null)
		{
			offset = renderer.material.GetTextureOffset("_MainTex");
		}
	}
	
	void Update()
	{
        if(renderer == null)
        {
            return;
        }

		offset += speed * Time.deltaTime;

		// % 1 wraps each axis and keeps the sign, so 1.3 becomes 0.3 and -1.3 becomes -0.3.
		offset = new Vector2(offset.x % 1, offset.y % 1);

		if ( renderer != null )
			renderer.material.SetTextureOffset("_MainTex", offset);
	}
}
