/*
 * Grows the ghost graphic with its distance from the player so it stays visible far away.
 */
using UnityEngine;

public class ScaleGhostToPlayerDistance : MonoBehaviour
{
	public Transform graphicRoot;
	
	private Transform _trans;
	private Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}
	
	private Transform playerTransform;
	
	public float minScale = 1;
	public float distanceForMinScale = 10;
	public float maxScale = 5;
	public float distanceForMaxScale = 300;
	
	void Start()
	{
		playerTransform = GameObject.FindWithTag("Player").transform;
	}
	
	void Update()
	{
		float dist = Vector3.Distance(playerTransform.position, trans.position);
		
		//convert to 0-1 range
		float totalDist = distanceForMaxScale - distanceForMinScale;
		// With the defaults, a distance of 155 gives (155 − 10) / 290 = 0.5 and a scale of 3;
		// below 10 it stays at 1 and beyond 300 it stays at 5.
		float remainderDist = dist - distanceForMinScale;
		float lerper = remainderDist / totalDist;
		lerper = Mathf.Clamp(lerper, 0, 1);
		
		float newScale = Mathf.Lerp(minScale, maxScale, lerper);
		
		graphicRoot.localScale = (Vector3.one)*newScale;
	}
	
}
