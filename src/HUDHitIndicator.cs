/*
 * Shows a short-lived HUD indicator that fades from opaque to clear over two seconds while being
 * rotated each frame around a given screen point by the signed angle between the camera's
 * flattened forward and the direction toward a world position. Create sets the fields, Start adds
 * the HUDIcon and starts two coroutines that both wait for the icon to initialize, and FadeOut
 * ends by stopping both and destroying the object.
 */
using UnityEngine;
using System.Collections;

public class HUDHitIndicator : MonoBehaviour 
{
	private static Transform _parent;
	
	private Transform reference;
	private Vector3 worldPos;
	private Vector3 screenCenter;
	private Texture2D texture;
	private HUDIcon icon;
	
	/// <summary>
	/// Lazily made shared container; Unity's null check also recreates it after the old one was
	/// destroyed, for example by a scene load.
	/// </summary>
	private static Transform parent
	{
		get
		{
			if(_parent == null)
			{
				_parent = new GameObject("HitIndicators").transform;
			}
			return _parent;
		}
	}
	
	/// <summary>
	/// Start runs after Create returns, so these fields are set before Start reads texture.
	/// </summary>
	public static HUDHitIndicator Create(Transform reference, Vector3 worldPos, Vector3 center, Texture2D texture)
	{
		var obj = new GameObject("HitIndicator");
		obj.transform.parent = parent;
		var indicator = obj.AddComponent<HUDHitIndicator>();
		indicator.reference = reference;
		indicator.worldPos = worldPos;
		indicator.texture = texture;
		indicator.screenCenter = center;
		return indicator;
	}
	
	private float alpha
	{
		get { return icon.alpha; }
		set { icon.alpha = value; }
	}

	public float angle
	{
		get 
		{
			return Math.SignedAngle(Math.FlattenY(Camera.main.transform.forward), Math.FlattenY(worldPos - reference.position), Vector3.up);
		}
	}
	
	private void Start()
	{
		icon = gameObject.AddComponent<HUDIcon>();
		icon.texture = texture;
		gameObject.layer = LayerMask.NameToLayer("HUD");
		icon.rectangleSettings.useElement2D = false;
		icon.alpha = 0f;
		
		StartCoroutine(FadeOut());
		StartCoroutine(PositionEffect());
	}
	
	private IEnumerator PositionEffect()
	{
		// With a screen 1080 pixels high and a 64-pixel texture, y = 540 - 32 - 360 = 148.
		var offset = -Vector2.up * Screen.height * 0.3333f;
		var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
		var point = new Vector2(texture.width / 2f, texture.height / 2f);
		var rect = new Rect(center.x - point.x + offset.x, center.y - point.y + offset.y, texture.width, texture.height);
		icon.rectangleSettings.rect = rect;
		
		while(!icon.initalized)
		{
			yield return null;
		}
		
		while(true)
		{
			icon.dirty = true;
			icon.UpdatePosition();
			
			transform.RotateAround(screenCenter, Vector3.forward, -angle);
			yield return null;
		}
	}
	
	private IEnumerator FadeOut()
	{
		while(!icon.initalized)
		{
			yield return null;
		}

		Timer t = new Timer(2f);
		while(t)
		{
			alpha = 1f - t.progress;
			yield return null;
		}
		StopAllCoroutines();
		Destroy(gameObject);
	}
}
