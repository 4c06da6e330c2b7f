/*
 * On start, finds the CameraControl on the object tagged CameraSystem and hard-cuts it to the
 * assigned camScript.
 */
using UnityEngine;

public class EndGameCameraShot : MonoBehaviour{

    
    public CameraScript camScript;

    // Use this for initialization
    void Start()
    {
        CameraControl camControl = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
        camControl.HardCut(camScript, 4000);
    }
    

}
