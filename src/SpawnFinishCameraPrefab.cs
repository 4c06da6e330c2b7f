/*
 * When the game ends, waits a third of a second and then spawns the finish camera scene prefab at
 * the origin. It hard-cuts the CameraSystem to that prefab's CameraScript and destroys every child
 * of the RoadManager.
 */
using System.Collections;
using UnityEngine;

public class SpawnFinishCameraPrefab : MonoBehaviour
{
    public GameObject finishCameraScenePrefab;
    // Use this for initialization
    void Start()
    {
        GameEvents.instance.gameEnded.Subscribe(OnGameEnded );
    }

    void OnGameEnded()
    {
        // Stopping before starting restarts any pending wait, so repeated end events within the
        // delay give a single spawn.
        StopCoroutine("WaitAndSpawn");
        StartCoroutine("WaitAndSpawn");
    }

    IEnumerator WaitAndSpawn()
    {
        yield return new WaitForSeconds(0.333f);
        GameObject finishCamera = (GameObject)GameObject.Instantiate(finishCameraScenePrefab, Vector3.zero, Quaternion.identity);
        CameraScript cs = finishCamera.GetComponentInChildren<CameraScript>();

        CameraControl cc = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
        RoadManager rm = Hierarchy.GetComponentWithTag<RoadManager>();

        cc.HardCut(cs, 4000);

        // Destroy takes effect at the end of the frame, so removing children while going through
        // the transform does not disturb the loop.
        foreach (Transform tr in rm.transform)
        {
            GameObject.Destroy(tr.gameObject);
        }
    }
}
