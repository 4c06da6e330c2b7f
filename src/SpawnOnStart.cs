/*
 * At Start, spawns one copy of prefabToSpawn at this object's position, facing its forward with
 * world up, so the spawner's roll is not copied. By default the copy is parented to this object's
 * parent.
 */
using UnityEngine;

public class SpawnOnStart : MonoBehaviour
{
    public GameObject prefabToSpawn;
    public bool parentToMyParent = true;

    void Start()
    {
        // The spawned object faces the spawner's forward.
        GameObject go = (GameObject)GameObject.Instantiate(prefabToSpawn, transform.position, Quaternion.LookRotation( transform.forward));
        // A spawner with no parent leaves the copy at the scene root.
        if (parentToMyParent && transform.parent != null)
        {
            go.transform.parent = transform.parent;
        }
    }
}
