/*
 * A level phase that starts with the fader at its maximum and marks itself completed once
 * levelInit's WaitUntilReady has been waited on.
 */
using System.Collections;
using UnityEngine;

public class WaitForLevelInit : LevelPhase
{
    public LevelInitialization levelInit;

    /// <summary>
    /// The fader is set before the base initialization runs.
    /// </summary>
    public override void Initialize() { FaderOnGUI.Maxxed(); base.Initialize(); }

    public override void OnActivate()
    {
        StartCoroutine("WaitForInit");
    }

    private IEnumerator WaitForInit()
    {
        yield return levelInit.WaitUntilReady();
        // Nothing else in this phase sets completed.
        completed = true;
    }

    public override void OnCompleted()
    {
        base.OnCompleted();
    }
}
