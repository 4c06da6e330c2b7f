/*
 * Drives the user interface as one current screen at a time. ScreenManager hands its Update and
 * OnGUI work to the current InterfaceScreen through ScreenUpdate and Draw, and tells screens when
 * they start and stop through Activate and Deactivate. Each screen change runs as one coroutine
 * that fades to black, swaps the screen and fades back, and a new change stops any transition
 * still running.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public abstract class InterfaceScreen : MonoBehaviour{
	private ScreenManager _manager;
	/// <summary>
	/// Looked up by tag on first use and cached; a null result is not cached, so the lookup repeats
	/// on the next access.
	/// </summary>
	protected ScreenManager manager { get { return _manager = _manager ?? Hierarchy.GetComponentWithTag<ScreenManager>(); } }
	private ButtonManager _buttonManager;
	protected ButtonManager buttonManager { get { return _buttonManager = _buttonManager ?? Hierarchy.GetComponentWithTag<ButtonManager>(); } }

	public virtual void Activate() {}

	public virtual void Deactivate() {}
	
	public abstract void Draw();
	
	public virtual void ScreenUpdate() {}
}

public class ScreenManager : MonoBehaviour
{
	public const float FADE_DURATION = 0.333f;
	
	public InterfaceScreen startScreen;
	public InterfaceScreen secondRunStartScreen;
	public InterfaceScreen challengeStartScreen;
	
	public InterfaceScreen currentScreen { get; private set; }
	
	//	Add auto-loading in ScreenManager Start
	protected IEnumerator Start() {
		FaderOnGUI.Maxxed();

		var init = Hierarchy.GetComponentWithTag<LevelInitialization>();
		yield return init.WaitUntilReady();
		// firstRun is static, so it outlives scene reloads: the first load picks the start or
		// challenge screen from the hash parameter, later loads go straight to
		// secondRunStartScreen.
		if (firstRun) {
			yield return ParameterGetter.WaitForParameters();
			var hash = ParameterGetter.GetParameter("hash", string.Empty);
			InterfaceScreen next = string.IsNullOrEmpty(hash) ? startScreen : challengeStartScreen;
			// The 1.2 second duration applies to both the fade out and the fade in.
			ActivateScreen(next, true, 1.2f);
			firstRun = false;
		} else {
			ActivateScreen(secondRunStartScreen);
		}
	}
	
	//	Call Activate() on Screen enable
	protected void OnEnable()
	{
		if(currentScreen != null) currentScreen.Activate();
	}

	//	Call Deactivate() on Screen disable
	protected void OnDisable()
	{
		if(currentScreen != null) currentScreen.Deactivate();
	}

	//	Change screen
	public void ActivateScreen(InterfaceScreen screen)
	{
		ActivateScreen(screen, true);
	}

	public void ActivateScreen(InterfaceScreen screen, bool fadeToBlack) {
		ActivateScreen(screen, fadeToBlack, FADE_DURATION);
	}

	public void ActivateScreen(InterfaceScreen screen, bool fadeToBlack, float fadeDuration)
	{
		// A running transition is stopped through its IEnumerator, as it was not started by name.
		if(activating != null) StopCoroutine(activating);
		activating = _ActivateScreen(new Transition(screen, fadeToBlack), fadeDuration);
		StartCoroutine(activating);
	}
	
	private IEnumerator activating;
	private static bool firstRun = true;
	
	private IEnumerator _ActivateScreen(Transition transition, float fadeDuration)
	{
		if(transition.useFade) {
			yield return FaderOnGUI.FadeTo(1, fadeDuration);
		}
		// While the manager is disabled the swap happens without these calls; OnEnable later
		// activates whatever screen is current.
		if(enabled && currentScreen != null) currentScreen.Deactivate();
		currentScreen = transition.to;
		if(enabled && currentScreen != null) currentScreen.Activate();
		if(transition.useFade) {
			yield return FaderOnGUI.FadeTo(0, fadeDuration);
		}
	}
	
	//	Delegate Update to current screen
	void Update()
	{
		if(currentScreen != null) currentScreen.ScreenUpdate();
	}

	//	Delegate OnGUI to current screen
	void OnGUI()
	{
		if(currentScreen != null) currentScreen.Draw();
	}

	private struct Transition {
		public InterfaceScreen to;
		public bool useFade;

		public Transition(InterfaceScreen to, bool useFade) {
			this.to = to;
			this.useFade = useFade;
		}
	}
}
