/*
 * Shows one notification at a time: Notify adds a handle, beeps and returns it so the caller can
 * Stop it. Each OnGUI pass draws the newest live handle, stops older ones and drops stopped ones
 * from the end. Drawing ends for good once the player finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Notification : MonoBehaviour {

	private bool guiEnabled = true;

	/// <summary>
	/// Title and text are kept as keys and translated on every read, so the display follows the
	/// current language.
	/// </summary>
	public class NotificationHandle {
		public readonly string titleKey;
		public readonly string textKey;
		public NotificationHandle(string titleKey, string textKey, bool useCentered) {
			this.titleKey = titleKey; this.textKey = textKey; this.useCentered = useCentered;
		}

		public string title {
			get { return Localization.Translate(titleKey); }
		}

		public string text {
			get { return Localization.Translate(textKey); }
		}

		public bool stopped { get; private set; }

		public bool useCentered { get; private set; }

		public void Stop() { stopped = true; }
	}

	List<NotificationHandle> currentNotifications = new List<NotificationHandle>();

	public Texture2D		background;
	public Texture2D		titleOverlay;

	public GUIStyleAsset	titleStyle;
	public GUIStyleAsset	textStyle;

	public AudioAsset		beepAudio;


	void Start() {
		GameEvents.instance.playerFinished.Subscribe( HandlePlayerFinished );
	}

	/// <summary>
	/// Nothing here sets this back, so notifications stay hidden for the rest of this object's
	/// life.
	/// </summary>
	void HandlePlayerFinished ()
	{
		guiEnabled = false;
	}

	public NotificationHandle Notify(string titleKey, string textKey) {
		return Notify(titleKey, textKey, false);
	}

	public NotificationHandle Notify(string titleKey, string textKey, bool useCentered) {
		NotificationHandle handle = new NotificationHandle(titleKey, textKey, useCentered);
		currentNotifications.Add(handle);
		// The beep plays on every call, even while the GUI is disabled.
		AudioPlayer.Blast(beepAudio);
		return handle;
	}

	NotificationHandle GetCurrentHandle() {
		// Only trailing stopped handles are removed; with [A, B, C] and C stopped, C is removed, B
		// is returned and A is stopped, to be removed once B is.
		while (currentNotifications.Count > 0) {
			// Takes care of cleanup
			if (currentNotifications.Last().stopped) {
				currentNotifications.RemoveAt(currentNotifications.Count-1);
			} else {
				// Stopping all older handles means a newer notification replaces them for good;
				// they do not come back after the newest one is stopped.
				for (int i = 0; i < currentNotifications.Count-1; i++ ) {
					currentNotifications[i].Stop();
				}
				return currentNotifications.Last();
			}
		}
		return null;
	}

	void OnGUI() {
		if (!guiEnabled) {
			return;
		}

		NotificationHandle h = GetCurrentHandle();
		if ( h != null ) {
			// Centered handles use the _CENTERED layout rectangles for background, title and text.
			Rect rect = h.useCentered ? 
				Master2D.Rectangle("NOTIFIER_BACKGROUND_CENTERED") : 
				Master2D.Rectangle("NOTIFIER_BACKGROUND");
			GUI.DrawTexture(rect, background);

			rect = h.useCentered ? Master2D.Rectangle("NOTIFIER_TITLE_CENTERED") : Master2D.Rectangle("NOTIFIER_TITLE");
			TextUtils.LabelWithOverlay( rect, h.title.ToStickyUpper(), titleStyle.guiStyle, titleOverlay);

			rect = h.useCentered ? Master2D.Rectangle("NOTIFIER_TEXT_CENTERED") : Master2D.Rectangle("NOTIFIER_TEXT");
			TextUtils.LabelWithShadow( rect, h.text.ToStickyUpper(), textStyle.guiStyle);
		}
	}

}
