/*
 * Spawns a regular and a canyon spray as children of this object with their particles stopped, and
 * DoSplash plays one of them at a point below this object. Update stops both sets every frame, so
 * a splash lasts only while DoSplash keeps being called.
 */
using UnityEngine;


public class GroundScratchEffect: MonoBehaviour
{
    public GameObject waterSpray;
    public GameObject waterSprayCanyon;
    ParticleSystem[] wsFX;
    ParticleSystem[] wsFXC;
    GameObject wsOb;
    GameObject wsOBC;

	void Start ()
    {
        
        // Instantiated at this object's pose and parented so the spray moves with it.
        wsOb = Instantiate(waterSpray, transform.position, transform.rotation) as GameObject;
        wsOb.transform.parent = transform;
        wsFX = wsOb.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in wsFX)
        {
            p.Stop();
        }

        wsOBC = Instantiate(waterSprayCanyon, transform.position, transform.rotation) as GameObject;
        wsOBC.transform.parent = transform;
        wsFXC = wsOBC.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in wsFXC)
        {
            p.Stop();
        }
    }

    void Update()
    {
        // Stopping every frame means a splash is cut off by the next Update unless DoSplash plays
        // it again.
        foreach (var p in wsFX)
        {
            p.Stop();
        }
        foreach (var p in wsFXC)
        {
            p.Stop();
        }
    }

    public void DoSplash( float dist, bool canyon )
    {
        
        if (!canyon)
        {
            // Drops the spray straight down by dist, keeping x and z; at y 10 with dist 3 it plays
            // at y 7.
            wsOb.transform.position = new Vector3(transform.position.x, transform.position.y - dist, transform.position.z);
            foreach (var p in wsFX)
            {
                p.Play();
            }
        }

        // The two checks are exclusive, so each call plays exactly one spray variant.
        if (canyon)
        {
            wsOBC.transform.position = new Vector3(transform.position.x, transform.position.y - dist, transform.position.z);
            foreach (var p in wsFXC)
            {
                p.Play();
            }
        }
    }

}
