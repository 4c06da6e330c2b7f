using UnityEngine;

/// <summary>
/// Draws the rival ghost's frame and distance every GUI pass. Position comes from its screen point,
/// and size and alpha come from how close it is in race progress.
/// </summary>
public class GhostHUD : MonoBehaviour
{

    private GUIStyleAsset distanceStyle;
// textures for arrow indicator on sides of screen
    private const int minFrameImageSize = 32;
    private const int minCrosshairSize = 16;

    public Texture2D hudIcon;
    Texture2D hudIconFrame;
    Texture2D hudIconFrameLeft;
    Texture2D hudIconFrameLeftDown;
    Texture2D hudIconFrameLeftUp;
    Texture2D hudIconFrameRight;
    Texture2D hudIconFrameRightDown;
    Texture2D hudIconFrameRightUp;
    Texture2D hudIconFrameUp;
    Texture2D hudIconFrameRed;
    Texture2D crosshair;

    const float minProgressDelta = 0.01f;           // closest the competition icon can get
    const float maxProgressDelta = 0.2f;            // icon is smallest in this case
    const int iconVerticalOffset = 6;           // move the icons up this many pixels

    const float minScreenDistance = 50f;        // closest to screen edge competitor icon can come
    const float maxScreenDistance = 200f;       // max distance to screen edge it can go

    const float safeOutOfScreenMultiplier = 2f;

    const float minProgressDeltaToShowCrosshair = 0.01f;

// Singleton  
    private static GhostHUD _instance;

    /// <summary>
    /// Lazy singleton: finds an existing GhostHUD, or creates a new GameObject carrying one if none
    /// is found.
    /// </summary>
    public static GhostHUD Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(GhostHUD)) as GhostHUD;
            }

            if (_instance == null)
            {
                _instance = new GameObject().AddComponent(typeof(GhostHUD)) as GhostHUD;
            }

            return _instance;
        }

    }
    

    void Awake()
    {
        // Overwrites any cached instance, so the last HUD to awake wins.
        _instance = this;
        // Needs a current challenge with a challenger picture before this awakes.
        hudIcon = SessionManager.currentChallenge.challenger.picture;

        hudIconFrame = Resources.Load("facebook_user_icon_frame") as Texture2D;
        hudIconFrameLeft = Resources.Load("facebook_user_icon_frame_left") as Texture2D;
        hudIconFrameLeftDown = Resources.Load("facebook_user_icon_frame_left_down") as Texture2D;
        hudIconFrameLeftUp = Resources.Load("facebook_user_icon_frame_left_up") as Texture2D;
        hudIconFrameRight = Resources.Load("facebook_user_icon_frame_right") as Texture2D;
        hudIconFrameRightDown = Resources.Load("facebook_user_icon_frame_right_down") as Texture2D;
        hudIconFrameRightUp = Resources.Load("facebook_user_icon_frame_right_up") as Texture2D;
        hudIconFrameUp = Resources.Load("facebook_user_icon_frame_up") as Texture2D;
        hudIconFrameRed = Resources.Load("facebook_user_icon_frame_red") as Texture2D;
        crosshair = Resources.Load("crosshair") as Texture2D;
        distanceStyle = Resources.Load("distance-style") as GUIStyleAsset;
    }

    void OnGUI()
    {
        // GHOST DATA
        float ghostDist =  PlayerSpawner.Instance.ghost._distanceFlown;
        // Progress is distance over a 25000 m course, clamped to 0..1; for example, 5000 m gives
        // 0.2.
        float ghostProgress = Mathf.Clamp(ghostDist / RaceController.RACE_DISTANCE, 0f, 1f);
        // PLAYER DATA
        float playerDist = PlayerSpawner.Instance.instance.distanceFlown;
        float playerProgress = Mathf.Clamp(playerDist / RaceController.RACE_DISTANCE, 0f, 1f);
        // PROGRESS DELTA - Between player and ghost
        float progressDelta = Mathf.Abs(playerProgress - ghostProgress);
        // Maker text frame for the ghost icon smaller when far, and larger when near
        float percent = Mathf.InverseLerp(maxProgressDelta, minProgressDelta, progressDelta);
        // start at maximum size
        float hudIconSize = hudIconFrame.width;
        // make it smaller based on how far the ghost is (progress percentage)
        hudIconSize *= percent;
        // position where to draw the ghost image on the screen
        Vector2 iconPosition = (Vector2)Camera.main.WorldToScreenPoint(PlayerSpawner.Instance.ghost.transform.position);
        // position of the player image (it follows a Rigidbody that's why we use the same method)
        Vector2 playerPosition = (Vector2)Camera.main.WorldToScreenPoint(PlayerSpawner.Instance.instance.transform.position);
        // alpha
        float hudAlpha = 1f;
        // position the draw the crosshair arrow
        float crosshairSize = 0;

        // GET DIRECTION OF THE GHOST RELATIVE TO THE PLAYER BASED ON PROGRESS PLAYER HAS MADE
        if (playerProgress > ghostProgress)
        {
            // relative position

            Vector2 relativePosition = iconPosition - playerPosition;
            // Only the direction is kept; the length is rescaled below.
            relativePosition.Normalize();
            float dot = Vector2.Dot(Vector2.up, relativePosition);

            // When the ghost is behind yet projects above the player, the y is flipped so the icon
            // points toward the bottom edge.
            if (dot > 0) // ghost comes up behind you
            {
                // invert the relative position
                relativePosition.y = -relativePosition.y;
            }

            //  point on imaginary circle around the screen that the ghost's icon when player ahead
            relativePosition = new Vector2 
                (relativePosition.x * (Screen.width * safeOutOfScreenMultiplier), relativePosition.y * (Screen.height * safeOutOfScreenMultiplier));
            // Pushes the icon twice the screen size away, so it lands off screen and takes an edge
            // frame.
            iconPosition = playerPosition + relativePosition;

            // When the player leads, the size is fixed and the distance scaling is ignored.
            hudIconSize = hudIconFrame.width / 1.5f;
        }

        // pick the frame depending on where the icon is relative to the screen
        Texture2D topFrame = hudIconFrame;
        // Screen y runs up from the bottom here. The on-screen test comes first and the corners
        // come before the sides, so a corner frame wins over a side frame.
        if (iconPosition.x > (0 + hudIconSize) / 2 && iconPosition.x < Screen.width - hudIconSize / 2 
            && iconPosition.y > 0 && iconPosition.y < Screen.height - hudIconSize)
        {
            topFrame = hudIconFrameRed;
        }
        // corners of screen
        else if (iconPosition.x < 0 && iconPosition.y < 0)
        {
            topFrame = hudIconFrameLeftDown;
        }
        else if (iconPosition.x < 0 && iconPosition.y > Screen.height - hudIconSize)
        {
            topFrame = hudIconFrameLeftUp;
        }
        else if (iconPosition.x > Screen.width - hudIconSize / 2 && iconPosition.y > Screen.height - hudIconSize)
        {
            topFrame = hudIconFrameRightUp;
        }
        else if (iconPosition.x > Screen.width - hudIconSize / 2 && iconPosition.y < 0)
        {
            topFrame = hudIconFrameRightDown;
        }
            // sides
        else if (iconPosition.x < 0)
        {
            topFrame = hudIconFrameLeft;
        }
        else if (iconPosition.x > Screen.width - hudIconSize)
        {
            topFrame = hudIconFrameRight;
        }
            // top and  bottom
        else if (iconPosition.y < 0)
        {
            topFrame = hudIconFrame;
        }
        else if (iconPosition.y > Screen.height - hudIconSize)
        {
            topFrame = hudIconFrame;
        }
        // clamp position so icon stays on screen    
        iconPosition.x = Mathf.Clamp(iconPosition.x, 0 + hudIconSize / 2, Screen.width - hudIconSize / 2);
        // but you still want to show on the sides even whe far, just not on top
        string distanceMeasurement = Mathf.RoundToInt(progressDelta * RaceController.RACE_DISTANCE) + " m";
        if (playerProgress > ghostProgress)
        {
            // No distance text is shown while the player leads.
            distanceMeasurement = string.Empty;
            iconPosition.y = Mathf.Clamp(iconPosition.y, 0, 0 + hudIconSize - hudIconSize);
        }
        else
        {
            // Keeps the icon below the top edge, leaving room for its height.
            iconPosition.y = Mathf.Clamp(iconPosition.y, 0, Screen.height - hudIconSize );
        }

        hudAlpha *= percent;
        // crosshair distance plus height from bottom of screen
        Rect frameRect = new Rect(iconPosition.x - hudIconSize / 2, 
        Screen.height - iconPosition.y - hudIconSize - crosshairSize / 2 - iconVerticalOffset, hudIconSize, hudIconSize);
        // DISTANCE TEXT
        GUI.Label(new Rect(frameRect.x, frameRect.y - frameRect.height, frameRect.width, frameRect.height), 
            distanceMeasurement, distanceStyle.guiStyle);
        // GUI.color stays set after this and tints any later GUI drawing in this pass.
        GUI.color = new Color(1, 1, 1, hudAlpha);
        GUI.DrawTexture(frameRect, topFrame);
    }
}
