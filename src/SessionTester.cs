/*
 * Editor-only buttons for trying the session: Login or Logout depending on state, plus the loaded
 * user's name and id.
 */
using UnityEngine;

public class SessionTester : MonoBehaviour
{
    protected void Awake()
    {
        if(!Application.isEditor)
        {
            // Disabling the component outside the editor stops OnGUI from being called.
            enabled = false;
            return;
        }
    }

    protected void OnGUI()
    {
        // The lowest depth draws this GUI above other OnGUI layers.
        GUI.depth = int.MinValue;

        if (SessionManager.loggedIn)
        {
            if(GUILayout.Button("Logout", GUILayout.Width(80)))
            {
                SessionManager.Logout();
            }

            GUILayout.Label(SessionManager.currentUserData == null ? "Loading" : string.Format("{0} ({1})", SessionManager.currentUserData.name, SessionManager.currentUserData.facebookId));
        }
        else 
        {
            if (GUILayout.Button("Login", GUILayout.Width(80)))
            {
                SessionManager.Login();
            }
        }
    }
}
