using System.Collections;
using UnityEngine;

public class SocialTest : MonoBehaviour
{
    const float MARGIN = 4;
    const float BUTTON_WIDTH = 80;
    const float BUTTON_HEIGHT = 20;
    const KeyCode TOGGLE_KEY = KeyCode.I;

    bool visible;
    Timer toggleTimer;
    float offset;
    WWW currentRequest;
    string feedback = string.Empty;
    // The hash of the game the last Save stored; before any Save, one that no server holds.
    string savedHash = "somehash";

    /// <summary>
    /// Two button rows plus three margins: 20*2 + 4*3 = 52.
    /// </summary>
    float barHeight { get { return BUTTON_HEIGHT * 2 + MARGIN * 3; } }
    
    void Awake()
    {
        toggleTimer = new Timer(2);
        visible = this.enabled;
        // Hidden means shifted up by 52 + 4 = 56, fully above the screen.
        offset = visible ? 0 : -(barHeight + MARGIN);    
    }

    void OnGUI()
    {
        Color savedColor = GUI.color;
        GUI.color = new Color(1, 1, 1, 0.4f);
        // The box reaches MARGIN past the left, right and top edges so no border shows, and it is
        // translucent white.
        GUI.Box(new Rect(-MARGIN, -MARGIN + offset, Screen.width + MARGIN * 2, barHeight + MARGIN), string.Empty);
        GUI.color = savedColor;

        // Login area
        GUI.enabled = !SessionManagerBase.loggedIn && !SessionManagerBase.busy;
        // Every control adds offset to its y, so the whole bar slides together.
        Rect buttonRect = new Rect(MARGIN, MARGIN + offset, BUTTON_WIDTH, BUTTON_HEIGHT);
        if (GUI.Button(buttonRect, "Login")) { SessionManagerBase.Login(); }

        GUI.enabled = SessionManagerBase.loggedIn && !SessionManagerBase.busy;
        Rect logoutButtonRect = buttonRect;
        // Logout sits in the second row, under Login.
        logoutButtonRect.y += logoutButtonRect.height + MARGIN;
        if (GUI.Button(logoutButtonRect, "Logout")) { SessionManagerBase.Logout(); }

        if (SessionManagerBase.loggedIn)
        {
            Rect userIDLabelRect = buttonRect;
            userIDLabelRect.x += userIDLabelRect.width + MARGIN * 2;
            GUI.Label(userIDLabelRect, SessionManagerBase.userId);
        }

        Rect feedbackLabelRect = logoutButtonRect;
        feedbackLabelRect.x += feedbackLabelRect.width + MARGIN * 2;
        // The feedback label stretches to the right edge of the screen.
        feedbackLabelRect.width = Screen.width - feedbackLabelRect.x;
        GUI.Label(feedbackLabelRect, feedback);

        // save / load area
        GUI.enabled = SessionManagerBase.loggedIn && !SessionManagerBase.busy && currentRequest == null;
        Rect saveButtonRect = buttonRect;
        // Save is anchored to the right edge, with Load below it.
        saveButtonRect.x = Screen.width - saveButtonRect.width - MARGIN;
        if (GUI.Button(saveButtonRect, "Save")) { StartCoroutine(UploadTest()); }

        GUI.enabled = SessionManagerBase.loggedIn && !SessionManagerBase.busy && currentRequest == null;
        Rect loadButtonRect = saveButtonRect;
        loadButtonRect.y += loadButtonRect.height + MARGIN;
        if (GUI.Button(loadButtonRect, "Load")) { StartCoroutine(DownloadTest()); }

        // toggle stuff
        if (Application.isEditor)
        {
            // Releasing the key restarts the timer, so a toggle needs the key held until the timer
            // expires. Holding on toggles again each time the restarted timer expires.
            if (Input.GetKey(TOGGLE_KEY))
            {
                if (toggleTimer.expired)
                {
                    // Any slide in progress is stopped first so two slides never fight over
                    // offset, and the new one starts from the current offset.
                    StopCoroutine("Toggle");
                    StartCoroutine("Toggle");
                    toggleTimer = new Timer(toggleTimer.duration);
                }
            }
            else
            {
                toggleTimer = new Timer(toggleTimer.duration);
            }
        }
    }

    IEnumerator Toggle()
    {
        visible = !visible;
        float start = offset;
        float target = visible ? 0 : -(barHeight + MARGIN);
        float duration = 0.5f;
        // The duration is scaled by the share of the travel left. A full hide is 56/52 * 0.5 ≈
        // 0.54 s, and reversing halfway takes about half of that.
        Timer t = new Timer(Mathf.Abs((target - start) / barHeight) * duration);
        EasingFunction ease = EasingFunction.easeOut;
        while (t)
        {
            // The eased progress, not the raw progress, drives the lerp, so the motion slows
            // toward the end.
            offset = Mathf.Lerp(start, target, ease.Ease(t.progress));
            yield return null;
        }
        // Snaps to the exact target after the last eased frame.
        offset = target;
    }
    
    IEnumerator UploadTest()
    {
        ArrayList positions = new ArrayList();
        positions.Add(new PositionData(0, Vector3.zero, Vector3.forward, 0, string.Empty));
        // The data is one position record at the origin facing forward, plus a random int.
        Hashtable data = new GhostData(positions, Random.Range(int.MinValue, int.MaxValue));

        currentRequest = Web.Call("api/game/", data);
        feedback = "Saving gamedata";
        // Yielding the WWW resumes the coroutine once the request has finished.
        yield return currentRequest;

        object response = Web.ParseRequest(currentRequest);
        // Only the fail string is a failure; a parsed table (the stored game) is a success.
        feedback = (response as string == "RESPONSE_FAIL") ? "Save failed" : "Save successfull";
        if(response is Hashtable) savedHash = (response as Hashtable)["hash"].ToString();
        // Clearing the request enables Save and Load again.
        currentRequest = null;
    }

    IEnumerator DownloadTest()
    {
        // The hash is copied at the start, so a Save finishing later does not change this request.
        string hash = savedHash;

        currentRequest = Web.Call(string.Format("api/game/{0}/", hash));
        feedback = string.Format("Loading gamedata: {0}", hash);
        yield return currentRequest;

        object response = Web.ParseRequest(currentRequest);
        // On success, the parsed reply is shown again as JSON text.
        feedback = (response as string == "RESPONSE_FAIL") ? "Loading failed" : string.Format("Loaded: \"{0}\"", JSON.JsonEncode(response));
        currentRequest = null;
    }
}
