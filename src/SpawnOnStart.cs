using UnityEngine;

public class SpawnOnStart : MonoBehaviour
{
    public GameObject prefabToSpawn;
    public bool parentToMyParent = true;

    void Start()
    {
        // Quaternion.Euler is fed the forward vector as angles in degrees, not a facing direction.
        GameObject go = (GameObject)GameObject.Instantiate(prefabToSpawn, transform.position, Quaternion.Euler( transform.forward));
        if (parentToMyParent && transform.parent != null)
        {
            go.transform.parent = transform.parent;
        }
    }
}
