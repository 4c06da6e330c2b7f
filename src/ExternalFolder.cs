using System;
using UnityEngine;
using Object=UnityEngine.Object;

/// <summary>
/// Accesses an *external* folder; in other words a folder on disk outside of the game.
/// </summary>
public static class ExternalFolder
{
	private static string _www = null;

    public static string www {
        get {
            if (_www == null) {
                if (Application.isEditor) {
                    _www = "file://" + Application.dataPath + "/";
                } else {
                    _www = string.Empty;
                }
            }

            return _www;
        }
    }
}
