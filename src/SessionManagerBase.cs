/*
 * Keeps one persistent session object that logs the user in and out through the hosting web page,
 * and tracks the result in a static Status. Login and Logout are static and run coroutines on the
 * instance, which is created on demand. The page answers by calling OnUserLoggedIn or
 * OnUserLoggedOut on this object by its game object name. Those handlers set userId and status,
 * raise the static events and start or stop LoadPlayerData. In the editor, both flows answer
 * themselves after half a second.
 */
using UnityEngine;
using System.Collections;
using System;

public class SessionManagerBase : MonoBehaviour
{
    public const string EDITOR_USER_ID = "100000000000001";

    protected enum Status
    {
        LOGGING_OUT,
        LOGGED_OUT,
        LOGGING_IN,
        LOGGED_IN
    }

    private static SessionManagerBase _instance;
    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised with no null check even when
    /// it has no subscribers.
    /// </summary>
    public static event Action     onLogin           = delegate { };
    public static event Action     onLogout          = delegate { };
    public static event Action     onLoginCancelled  = delegate { };

    protected static SessionManagerBase instance
    {
        get
        {
            // Creates the session object on first use if none has woken yet; a scene instance,
            // even a subclass, claims the slot in its own Awake.
            SessionManagerBase ret = _instance ?? CreateInstance();

            _instance = ret;

            return ret;
        }

        private set
        {
            _instance = value;
        }
    }

    public static string userId
    {
        get;
        private set;
    }

    protected static Status status
    {
        get;
        private set;
    }

    public static bool loggedIn
    {
        get
        {
            return status == Status.LOGGED_IN;
        }
    }

    public static bool busy
    {
        get
        {
            return status == Status.LOGGING_IN || status == Status.LOGGING_OUT;
        }
    }

    protected void Awake()
    {
        // A later copy destroys its whole game object, so only the first instance receives the
        // page callbacks.
        if (_instance != null)
        {
            // Don't allow more than one instance.
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);
        
        status = Status.LOGGED_OUT;

        // Register javascript callbacks.
        Application.ExternalCall("registerUnityCallback", "login", gameObject.name, "OnUserLoggedIn");
        Application.ExternalCall("registerUnityCallback", "logout", gameObject.name, "OnUserLoggedOut");
    }

    protected void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;

            // Unregister javascript callbacks.
            Application.ExternalCall("unregisterUnityCallback", "login", gameObject.name, "OnUserLoggedIn");
            Application.ExternalCall("unregisterUnityCallback", "logout", gameObject.name, "OnUserLoggedOut");
        }
    }

    private static SessionManagerBase CreateInstance()
    {
        GameObject go  = new GameObject("SessionManager");
        // AddComponent runs Awake at once while _instance is still null, so the new component
        // registers itself and its page callbacks.
        var        sm  = go.AddComponent<SessionManagerBase>();

        DontDestroyOnLoad(go);
        
        return sm;
    }

    public static Coroutine	Login()
    {
        return instance.StartCoroutine(_Login());
    }

    private static IEnumerator _Login()
    {
        if (status == Status.LOGGED_IN)
        {
            yield break;
        }

        // A second Login during a pending one only waits on the status and does not call the page
        // again.
        if (status == Status.LOGGING_IN)
        {
            // If we are already in the process of logging in, wait for logging in to finish.

            while (status == Status.LOGGING_IN)
            {
                yield return null;
            }
        }
        else
        {
            // Initiate the login process.

            status = Status.LOGGING_IN;

            // Trigger the login process.
            Application.ExternalCall("login", true);

            if (Application.isEditor)
            {
                // If the game is run in the editor, just log in without any validation process.

                yield return new WaitForSeconds(0.5f);

                // The fixed EDITOR_USER_ID goes through the same handler the page would call.
                instance.OnUserLoggedIn(EDITOR_USER_ID);
            }
            else
            {
                // Otherwise wait for the login process to finish.
                // OnUserLoggedIn will be called from the web page and change the status to LOGGED_IN or LOGGED_OUT.

                while (status == Status.LOGGING_IN)
                {
                    // Status leaves LOGGING_IN only when OnUserLoggedIn runs: a valid id sets
                    // LOGGED_IN, and an empty one sets LOGGED_OUT.
                    yield return null;
                }
            }
        }
    }

    public static Coroutine	Logout()
    {
        return instance.StartCoroutine(_Logout());
    }

    private static IEnumerator _Logout()
    {
        // Set even when nobody is logged in; OnUserLoggedOut then only ends this state.
        status = Status.LOGGING_OUT;

        // Trigger the logout process.
        Application.ExternalCall("logout");

        if (Application.isEditor)
        {
            // If the game is run in the editor, just log out without any validation process.

            yield return new WaitForSeconds(0.5f);

            instance.OnUserLoggedOut();
        }
        else
        {
            // Otherwise wait for the logout process to finish.
            // OnUserLoggedOut will be called from the web page and change the status to LOGGED_OUT.

            while (status != Status.LOGGED_OUT)
            {
                yield return null;
            }
        }
    }

    private void OnUserLoggedIn(string userId)
    {
        // A null or empty id means the user cancelled, so status returns to LOGGED_OUT and any
        // player data load is stopped.
        if (string.IsNullOrEmpty(userId))
        {
            Debug.Log("[SESSION] User cancelled login.");

            SessionManagerBase.userId = null;
            status          = Status.LOGGED_OUT;

            onLoginCancelled();

			StopCoroutine("LoadPlayerData");
        }
        else if(SessionManagerBase.userId != userId)
        {
            Debug.Log(string.Format("[SESSION] User '{0}' logged in.", userId));

            // An id equal to the current one is ignored; a new id is stored before onLogin fires,
            // so handlers can read userId.
            SessionManagerBase.userId = userId;
            status          = Status.LOGGED_IN;
            
            onLogin();

            // Started by name, so a subclass override runs and can be stopped later by the same
            // string.
            StartCoroutine("LoadPlayerData");
        }
    }

    private void OnUserLoggedOut()
    {
        // With no user recorded, the call only finishes a pending logout and raises no event.
        if(string.IsNullOrEmpty(userId))
        {
            // if not loggedin, we are not supposed to get logged out; a logout asked for then
            // still ends.
            if(status == Status.LOGGING_OUT)
                status = Status.LOGGED_OUT;

            return;
        }

        Debug.Log("[SESSION] User logged out.");

        userId = null;
        status  = Status.LOGGED_OUT;

        onLogout();

		StopCoroutine("LoadPlayerData");
    }

    protected virtual IEnumerator LoadPlayerData()
    {
        yield break;
    }
}
