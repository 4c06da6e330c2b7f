/*
 * Turns keyboard or mouse input into the traveller's x/y steering values, each kept within -1 to
 * 1, and handles the boost and special-power keys. Keyboard steering goes through an acceleration
 * and velocity pair that FixedUpdate damps each physics step. The velocity is scaled by the
 * current segment size and accumulated into lastInput. Other components can block input through a
 * list of blockers, and the first blocker stops any pending boost and zeroes the motion. Input is
 * ignored once the race is done and flushed while the traveller has lost input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerInput : MonoBehaviour {
    
    /// <summary>
    /// Acceleration added per second of a held key, per axis.
    /// </summary>
    Vector2 xyMovementSpeed = new Vector2(15, 15);

    public RoadTraveller traveller;
    public AudioSource boostStartAudio;
    public AudioAsset boostDeniedAudio;
    public AudioPlayer audioPlayer;

    public ParticleSystem[] boostFX;

    /// <summary>
    /// Accumulated steering, clamped per axis to -1 to 1 and copied into the traveller on each
    /// keyboard frame; PlayerCamRotation reads it for camera roll.
    /// </summary>
    public Vector2 lastInput = Vector2.zero;

    private bool _mouseEnabled;

    Vector3 _accel = Vector3.zero;
    Vector3 _velocity = Vector3.zero;

    public Vector3 velocity {
        get {
            return _velocity;
        }
    }
    
    public Vector3 acceleration {
        get {
            return _accel;
        }
    }

    List<MonoBehaviour> inputBlockers = new List<MonoBehaviour>();

    /// <summary>
    /// Runs as a coroutine. It first seeds lastInput from the traveller so steering continues from
    /// its current values. It then shows a hint after 2 s and removes it 10 s later.
    /// </summary>
    IEnumerator Start() {
        lastInput = new Vector2(traveller.xInput, traveller.yInput);

        // Looked up once here; StartBoost and StopBoost rely on this reference.
        shaker = Hierarchy.GetComponentWithTag<BoostShaker>("CameraSystem");
        
        yield return new WaitForSeconds(2f);
        Notification.NotificationHandle handle = Hierarchy.GetComponentWithTag<Notification>("Notification").Notify("notifier_title_hint", "notifier_activatespecial", true);
        yield return new WaitForSeconds(10f);
        handle.Stop();
    }

    public void ResetVelocities() {
        _accel = Vector3.zero;
        _velocity = Vector3.zero;
    }

    void FixedUpdate() {
        // Damping of 0.925 per fixed step decays motion quickly; for example, a velocity of 1.0
        // falls to about 0.46 after 10 steps.
        _accel.x *= 0.925f;
        _velocity.x *= 0.925f;

        _accel.y *= 0.925f;
        _velocity.y *= 0.925f;
    }

    bool isEnabled {
        get {
            return inputBlockers.Count == 0;
        }
    }

    /// <summary>
    /// Blockers are kept once each. OnDisabled runs only on the change from no blockers to one, so
    /// adding a second blocker does nothing more.
    /// </summary>
    public void RequestDisable(MonoBehaviour blocker) {
        bool wasEnabled = isEnabled;

        if (!inputBlockers.Contains(blocker)) {
            inputBlockers.Add(blocker);
        }

        if (!isEnabled && wasEnabled) {
            OnDisabled();
        }
    }

    /// <summary>
    /// Removing a blocker that isn't in the list has no effect, and no re-enable step runs when the
    /// list empties.
    /// </summary>
    public void RequestEnable(MonoBehaviour blocker) {
        inputBlockers.Remove(blocker);
    }

    void OnDisabled() {
        // Only a boost begun by StartBoost and not yet released here is stopped.
        if (!boostReleased) {
            StopBoost();
            boostReleased = true;
        }

        ResetVelocities();
    }

    /// <summary>
    /// StartBoost sets this to false, and only OnDisabled sets it back to true.
    /// </summary>
    bool boostReleased = true;

    void Update() {

        if (traveller.raceDone) {
            return;
        }
        
        // While input is lost, boost input is cancelled and motion is zeroed. lastInput is
        // resynced to the traveller's values so steering resumes from there, and Unity's input
        // axes are cleared.
        if (traveller.inputLost) {
            traveller.boostInput = false;
            _velocity = new Vector3();
            _accel = new Vector3();
            lastInput = new Vector2(traveller.xInput, traveller.yInput);
            Input.ResetInputAxes();
            return;
        }


        if (!isEnabled) {
            return;
        }

        float rawXInput = 0;
        float rawYInput = 0;

        // Right wins over left when both are held, and up wins over down.
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
            rawXInput = 1;

        } else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
            rawXInput = -1;
        }
        

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
            rawYInput = 1;

        } else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
            rawYInput = -1;

        }
        
        if (_mouseEnabled) {
            DoMouseStuff();

        } else {

            // Without a current segment the keyboard path returns false, and the boost and special
            // keys are also skipped for that frame.
            bool shouldContinue = DoKeyStuff(rawXInput, rawYInput);
            if (!shouldContinue) {
                return;
            }
        }



        if (Input.GetKeyDown(KeyCode.Z)) {
            
            
            // A special is allowed only with no boss present, and either with specials left or
            // with heat vision or x-ray already active.
            bool shouldUseSpecial = (!traveller.bossPresent && (traveller.specialsLeft > 0 || traveller.heatVision.isActive || (traveller.xray != null && traveller.xray.usingXray)));

            if (shouldUseSpecial) {
                UseSpecial();
            } else {
                // The denied sound plays only when the player is idle, so repeated presses don't
                // stack sounds.
                if (!audioPlayer.isPlaying) {
                    audioPlayer.PlayAsset(boostDeniedAudio);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Space)) {
            bool shouldBoost = (traveller.energyControl.energyPercentage > 0 && !traveller.bossPresent);
            if (shouldBoost) {
                StartBoost();
            } else {
                if (!audioPlayer.isPlaying) {
                    audioPlayer.PlayAsset(boostDeniedAudio);
                }
            }
        }

        // Boost ends when the key is released or energy reaches zero, but only if the traveller
        // reports that it is boosting.
        if (Input.GetKeyUp(KeyCode.Space) || traveller.energyControl.energyPercentage <= 0) {
            if (traveller.boosting) {
                StopBoost();
            }
        }
    }

    void DoMouseStuff() {
        Vector3 mp = Input.mousePosition;

        Vector3 input = new Vector3();
        // Maps screen position to -1 to 1; for example, a mouse at three quarters of the width
        // gives (0.75 - 0.5) * 2 = 0.5.
        input.x = Mathf.Clamp(((mp.x / Screen.width) - .5f) * 2f, -1f, 1f);
        input.y = Mathf.Clamp(((mp.y / Screen.height) - .5f) * 2f, -1f, 1f);

        // And smooth it out a bit
        Vector3 smoothed = Vector3.Lerp(new Vector3(traveller.xInput, traveller.yInput, 0), input, Time.deltaTime * 1.5f);

        // The lerp factor is deltaTime * 1.5, which is about 0.025 at 60 fps, so each frame moves
        // 2.5% of the way toward the mouse target.
        traveller.xInput = smoothed.x;
        traveller.yInput = smoothed.y;
    }
    
    // Returns true if should continue..
    bool DoKeyStuff(float rawHor, float rawVer) {
        
        float hor = xyMovementSpeed.x;
        float ver = xyMovementSpeed.y;
        
        if (traveller.currentSegment == null) {
            return false;
        }
        
        // No acceleration is added toward a limit the axis already sits at, for example xInput 1
        // with right held, so acceleration doesn't build up against the clamp.
        if (!(traveller.xInput == 1 && rawHor == 1) && !(traveller.xInput == -1 && rawHor == -1)) {
            _accel.x += rawHor * Time.deltaTime * hor;
        }

        if (!(traveller.yInput == 1 && rawVer == 1) && !(traveller.yInput == -1 && rawVer == -1)) {
            _accel.y += rawVer * Time.deltaTime * ver;
        }
        
        _velocity.x += _accel.x * Time.deltaTime;
        _velocity.y += _accel.y * Time.deltaTime;

        Vector2 input = new Vector2();

        // Dividing by segment size makes the same velocity a smaller step on larger segments; for
        // example, velocity 0.2 on size 10 adds 0.02. A zero size leaves that axis at 0.
        if(traveller.currentSegmentSize.x > 0) {
            input.x = _velocity.x / traveller.currentSegmentSize.x;
        }

        if(traveller.currentSegmentSize.y > 0) {
            input.y = _velocity.y / traveller.currentSegmentSize.y;
        }

        // Steering is 30% more responsive on these two stages.
        if (GameStages.IsCurrentlyPlaying("GameCanyon") || GameStages.IsCurrentlyPlaying("GameSpace")) {
            input *= 1.3f;
        }

        // Steps accumulate into lastInput and are then clamped, so the values saturate at -1 and 1
        // rather than growing.
        lastInput = lastInput + input;
        lastInput = new Vector2(Mathf.Clamp(lastInput.x, -1, 1), Mathf.Clamp(lastInput.y, -1, 1));

        traveller.xInput = lastInput.x;
        traveller.yInput = lastInput.y;

        return true;
    }

    BoostShaker shaker;

    // * CAN BE CALLED DIRECTLY FROM THE EDITOR
    public void StartBoost() {
        // The boss check is repeated here because this method can also be called directly.
        if (traveller.bossPresent) {
            if (!audioPlayer.isPlaying) {
                audioPlayer.PlayAsset(boostDeniedAudio);
            }
            return;
        }

        boostReleased = false;

        traveller.boostInput = true;
        if (!boostStartAudio.isPlaying) {
            boostStartAudio.Play();
        }

        // FX
        foreach (ParticleSystem ps in boostFX) {
            ps.Play();
        }

        shaker.StartShake();
    }

    // * CAN BE CALLED DIRECTLY FROM THE EDITOR
    public void StopBoost() {
        // Only the input flag and the shake are stopped; the particle effects and start audio are
        // left running.
        traveller.boostInput = false;

        shaker.EndShake();

    }


    private void UseSpecial() {
        traveller.UseSpecial();
    }
}
