/*
 * Draws pause, audio and fullscreen toggle icons over a background with immediate-mode GUI. While
 * enabled, each ToggleButton is subscribed by its element identifier to the tagged ButtonManager,
 * which reports its clicks and hover. A click flips toggled and raises onClick, which is wired
 * here to pause, mute and fullscreen actions. After drawing, each flag is reset from the real
 * game, volume and screen state. The pause button starts disabled until EnablePause widens the
 * background for it.
 */
using UnityEngine;
using System;

public class AVButtons : MonoBehaviour {

    public ToggleButton pauseButton;
    public ToggleButton audioButton;
    public ToggleButton fullscreenButton;

    public Texture2D background;

    public int depth = -10;

    [Serializable]
    public class ToggleButton {
        public Texture2D offDefaultIcon;
        public Texture2D offHoverIcon;
        public Texture2D onDefaultIcon;
        public Texture2D onHoverIcon;
        public string elementIdentifier;
        public ScreenManager screenManager;

        private ButtonManager buttonManager;

        internal bool toggled;
        internal event Action onClick = () => {};

        private bool _enabled;
        /// <summary>
        /// Subscribing happens only on a false-to-true change, and the ButtonManager found then is
        /// reused for unsubscribing, so disabling a button that was never enabled does nothing.
        /// </summary>
        internal bool enabled {
            get { return _enabled; }
            set {
                if (_enabled != value) {
                    _enabled = value;
                    if (value) {
                        buttonManager = Hierarchy.GetComponentWithTag<ButtonManager>();
                        buttonManager.SubscribeButton(elementIdentifier);
                    } else {
                        buttonManager.UnsubscribeButton(elementIdentifier);
                    }
                }
            }
        }

        internal void Draw () {
            if (!enabled) return;

            Rect rect = Master2D.Rectangle(elementIdentifier);
            Color storedColor = GUI.color;
            // A fully transparent button is placed over the rectangle; its return value is
            // ignored, because clicks are read from the ButtonManager below.
            GUI.color = Color.clear;
            GUI.Button(rect, string.Empty);
            GUI.color = storedColor;

            if (buttonManager.WasClicked(elementIdentifier)) {
                toggled = !toggled;
                onClick();
            }

            Texture2D icon;
            if (buttonManager.IsSelected(elementIdentifier)) {
                icon = toggled ? onHoverIcon : offHoverIcon;
            } else {
                icon = toggled ? onDefaultIcon : offDefaultIcon;
            }
            GUI.DrawTexture(rect, icon, ScaleMode.ScaleToFit);
        }
    }



    protected void OnEnable() {
        pauseButton.enabled = false;
        audioButton.enabled = true;
        fullscreenButton.enabled = true;

        pauseButton.onClick += TogglePause;
        audioButton.onClick += ToggleAudio;
        fullscreenButton.onClick += ToggleFullscreen;
    }

    protected void OnDisable () {
        pauseButton.onClick -= TogglePause;
        audioButton.onClick -= ToggleAudio;
        fullscreenButton.onClick -= ToggleFullscreen;

        pauseButton.enabled = false;
        audioButton.enabled = false;
        fullscreenButton.enabled = false;
    }

    protected void OnGUI() {
        // Lower GUI depth draws on top, so -10 keeps this bar above GUI drawn at the default
        // depth.
        GUI.depth = depth;
        GUI.DrawTexture(Master2D.Rectangle("AV_BACKGROUND"), background);
        pauseButton.Draw();
        audioButton.Draw();
        fullscreenButton.Draw();

        pauseButton.toggled = Game.Paused;
        audioButton.toggled = AudioListener.volume == 0f;
        fullscreenButton.toggled = Screen.fullScreen;
    }


    public void EnablePause () {
        Rect frame = Master2D.Rectangle("AV_BACKGROUND");
        // Widens the background leftward by one icon width to make room for the pause button;
        // DisablePause narrows it by the same amount.
        frame.xMin -= pauseButton.offDefaultIcon.width;
        Master2D.SetRectangle("AV_BACKGROUND", frame);
        pauseButton.enabled = true;
    }

    public void DisablePause () {
        Rect frame = Master2D.Rectangle("AV_BACKGROUND");
        frame.xMin += pauseButton.offDefaultIcon.width;
        Master2D.SetRectangle("AV_BACKGROUND", frame);
        pauseButton.enabled = false;
    }

    void TogglePause () {
        if (Game.Paused) {
            Game.Paused = false;
        } else {
            Game.Paused = true;
        }
    }

    void ToggleAudio () {
        // Draw already flipped toggled before calling this handler, so this second flip restores
        // the value from before the click. If volume was 0, toggled was true and stays true, so
        // volume becomes 1. If audio was on, volume becomes 0.
        audioButton.toggled = !audioButton.toggled;
        AudioListener.volume = audioButton.toggled ? 1f : 0f;
        Channel.GetChannel(Channel.Identifier.MUSIC).AddVolumeModifier(this, AudioListener.volume);
    }

    void ToggleFullscreen () {
        FullScreen.ToggleFullScreen();
    }

}
