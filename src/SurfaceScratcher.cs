/*
 * After movement each frame, casts four short rays from the object along its local up, down and
 * sideways axes. When a ray hits a water-tagged collider it triggers a splash, passing the hit
 * distance and the canyon flag.
 */
using UnityEngine;

public class SurfaceScratcher : MonoBehaviour
{
	public GroundScratchEffect fx;
	
	public float rayUp = 1.5f;
	public float rayDown = 1.5f;
	public float rayLeft = 1.5f;
	public float rayRight = 1.5f;
    
    public bool canyon = false;

    private void Start()
    {
        if(Application.loadedLevelName == "GameCanyon"
        || (GameStages.currentStage != null && GameStages.currentStage.SceneName == "GameCanyon"))
        {
            canyon = true;
            // In the canyon stage the downward ray grows twenty-fold, from 1.5 to 30 with the
            // defaults.
            rayDown *= 20;
        }
    }

	private void LateUpdate()
	{
		Transform t = gameObject.transform;
		
		Cast(t.position, t.up, rayUp);
		Cast(t.position, -t.up, rayDown);
		Cast(t.position, -t.right, rayRight);
		Cast(t.position, t.right, rayLeft);
	}
	
	private void Cast(Vector3 pos, Vector3 dir, float dist)
	{
		RaycastHit hit;
		if(Physics.Raycast(pos, dir, out hit, dist))
		{
			switch(hit.collider.tag)
			{
				case "Pickup":
				break;
				
				case "WaterParticleCollider":
				case "CanyonWaterCollider":
				fx.DoSplash(hit.distance, canyon);
				break;
				
				default:
				break;
			}
		}
		
		// Draws the full ray length whether or not it hit; Debug.DrawLine shows only in the
		// editor.
		Debug.DrawLine(pos, pos + dir * dist);
	}
}
