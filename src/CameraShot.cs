using UnityEngine;

[System.Serializable]
public class CameraShot
{
    /// <summary>
    /// The shot's duration and black/fade times are in seconds; fades apply only when the matching
    /// start/end flag is set.
    /// </summary>
    public CameraScript cameraScript;
    public EasingType easingType;
    public bool startOnBlack;
    public bool endOnBlack;
	
    /// <summary>
    /// Camera layer this shot is cut or faded onto; cutscenes end by cutting this layer to null.
    /// </summary>
    public int layer = 4;
	
    public CameraCutType cutType = CameraCutType.hardcut;
	
    public float cutDuration = 0.5f;
	
    public float shotDuration = 2;
    public float blackTimeStart = 0.1f; // in seconds. This is the amount of time the camera stays black after the cut.
    public float blackTimeEnd = 0.1f; // in seconds. This is the amount of time the camera should become black before the shot is over.
    public float fadeTimeStart = 0.5f; // in seconds. This is the fadein time after the cut.
    public float fadeTimeEnd = 0.5f; // in seconds. This is the fadeout time before the cut.
}
