/*
 * Reacts when the player's trigger volume overlaps tagged colliders. On entry it picks a crash
 * sound by tag. It then passes pickups on, ignores particle volumes, or treats the contact as a
 * hit that slows the traveller and, except for missiles, cuts its input unless a shield is up. A
 * counter of overlapped obstacle volumes decides when, on exit, input returns, exit effects spawn
 * and the flare comes back. The lens flare and the camera shaker are found by tag on first use and
 * then cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCollider : MonoBehaviour {

    public RoadTraveller traveller;
    public ImpactEffectSpawner effectSpawner;

    public AudioPlayer crashPlayer;

    public List<AudioAsset> crashSoundsBuildingIn = new List<AudioAsset>();
    public List<AudioAsset> crashSoundsBuildingOut = new List<AudioAsset>();
    public List<AudioAsset> crashSoundsSteelIn = new List<AudioAsset>();
    public List<AudioAsset> crashSoundsSteelOut = new List<AudioAsset>();

    const float SHAKE_POWER = 3;
    const float SHAKE_DURATION = .75f;
    const int SHAKE_SHOCKS = 100;

    /// <summary>
    /// Found by the "Flare" tag on first access. It is switched off while the player is inside a
    /// building volume.
    /// </summary>
    LensFlare _flare;
    LensFlare flare {
        get {
            if(_flare == null) {
                _flare = GameObject.FindGameObjectWithTag("Flare").GetComponent<LensFlare>();
            }

            return _flare;
        }
    }

    /// <summary>
    /// Counts the obstacle volumes currently overlapped. It goes up on entry for Steel,
    /// BuildingCollider and unknown tags. It goes down on exit for BuildingCollider and unknown
    /// tags, including Steel, which falls to the default exit.
    /// </summary>
    int _inTriggerAmount;
    public bool headInsideBuilding {
        get {
            return _inTriggerAmount > 0;
        }
    }

    CameraShaker _camShaker;
    /// <summary>
    /// The shaker is registered as an additive camera with the camera control only when the cache
    /// is empty, so registration happens on the first shake rather than every time.
    /// </summary>
    CameraShaker camShaker {
        get {
            if (_camShaker == null) {
                GameObject camObj = GameObject.FindWithTag("CameraSystem");
                CameraControl camControl = camObj.GetComponentInChildren<CameraControl>();

                _camShaker = camObj.GetComponentInChildren<CameraShaker>();

                camControl.AddAdditiveCamera(_camShaker);
            }
            return _camShaker;
        }
    }

    private void OnTriggerEnter(Collider c) {

        // While invincible, entry is ignored entirely: no sound, no pickup and no change to the
        // counter. A later exit still decrements, and the clamp at the end of OnTriggerExit
        // absorbs that.
        if (traveller.invincible) {
            return;
        }

        // The sound is chosen before the gameplay switch, and unknown tags fall back to the
        // building entry sounds.
        CrashSoundIntro(c.tag);

        #region SWITCH for triggers
        switch (c.tag) {
            case "Pickup":
                PickupCatch pc = c.gameObject.GetComponent<PickupCatch>();
                if (pc) {
                    pc.TryPickup(traveller);
                }
                break;

            case "WaterParticleCollider":
            case "RoadParticleCollider":
            case "CanyonDustCollider":
            case "CanyonWaterCollider":
                // Nothing.
                break;

            case "Missile":
                effectSpawner.SpawnExplosion(c.transform);
                Projectile p = c.GetComponent<Projectile>();
                if (p) {
                    p.Impact();
                }
                // Missiles explode and slow the traveller, but they are not counted as overlaps
                // and do not cut input.
                OnTravellerHit(c.tag);
                break;

            case "Steel":
                // Counted like the other obstacles, since leaving it falls to the default exit.
                _inTriggerAmount++;
                OnTravellerHit(c.tag);
                effectSpawner.SpawnSteelImpact(c.transform);
                break;

            case "BuildingCollider":

                _inTriggerAmount++;

                OnTravellerHit(c.tag);

                // The flare stays off until the last overlapped volume is left through the
                // BuildingCollider exit branch.
                flare.enabled = false;

                effectSpawner.SpawnBuildingImpact(c.transform);

                break;

            default:

                _inTriggerAmount++;
                effectSpawner.SpawnImpact(c.transform);

                OnTravellerHit(c.tag);
                break;
        }
        #endregion

    }

    /// <summary>
    /// An active shield absorbs the hit completely. Otherwise the traveller loses speed, and for
    /// any tag except Missile its input stays lost until the overlap counter reaches zero on exit.
    /// </summary>
    void OnTravellerHit(string tag) {
        if (traveller.shieldControl.shieldActive) {
            return;
        }

        traveller.LoseSpeed();

        if (tag != "Missile") {
            traveller.inputLost = true;
        }
    }

    void CrashSoundIntro(string tag) {
        #region SWITCH for sound
        switch (tag) {
            case "WaterParticleCollider":
            case "RoadParticleCollider":
            case "CanyonDustCollider":
            case "CanyonWaterCollider":
            case "Pickup":
                break;
            case "BuildingCollider":
                crashPlayer.PlayAsset(Arrays.PickRandom<AudioAsset>(crashSoundsBuildingIn));
                break;
            case "Steel":
                crashPlayer.PlayAsset(Arrays.PickRandom<AudioAsset>(crashSoundsSteelIn));
                break;
            case "Missile":
                break;
            default:
                crashPlayer.PlayAsset(Arrays.PickRandom<AudioAsset>(crashSoundsBuildingIn));
                break;
        }
        #endregion
    }
    /// <summary>
    /// Only building exits play an exit sound; every other tag is silent here.
    /// </summary>
    void CrashSoundOutro(string tag) {
        #region SWITCH for sound
        switch (tag) {
            case "WaterParticleCollider":
            case "RoadParticleCollider":
            case "CanyonDustCollider":
            case "CanyonWaterCollider":
            case "Pickup":
                break;
            case "BuildingCollider":
                crashPlayer.PlayAsset(Arrays.PickRandom<AudioAsset>(crashSoundsBuildingOut));
                break;
            case "Steel":
                
                break;
            case "Missile":
                break;
            default:
                break;
        }
        #endregion
    }

    void OnTriggerExit(Collider c) {

        CrashSoundOutro(c.tag);

        switch (c.tag) {
            case "Pickup":
            case "WaterParticleCollider":
            case "RoadParticleCollider":
            case "CanyonDustCollider":
            case "CanyonWaterCollider":
                break;
            case "BuildingCollider":
                _inTriggerAmount--;
                // With nested overlaps, such as two buildings entered and one left, the counter
                // goes from 2 to 1 and nothing is restored until the second exit.
                if (_inTriggerAmount <= 0) {
                    effectSpawner.SpawnBuildingExit(c.transform);
                    traveller.inputLost = false;
                    flare.enabled = true;
                    HandleCollisionShake();
                }
                break;

            case "Missile":
                break;
            default:
                _inTriggerAmount--;
                if (_inTriggerAmount <= 0) {
                    traveller.inputLost = false;
                    effectSpawner.SpawnExit(c.transform);
                }

                // A default exit shakes the camera on every exit, while a building exit shakes it
                // only when the last overlap ends.
                HandleCollisionShake();
                break;
        }

        // Exits that had no counted entry, such as entries skipped while invincible, can push the
        // count below zero. Clamping it keeps later overlaps from being hidden.
        if(_inTriggerAmount < 0) {
            _inTriggerAmount = 0;
        }
    }

    /// <summary>
    /// No shake happens while the shield is up or after the race is done.
    /// </summary>
    void HandleCollisionShake() {
        if (traveller.shieldControl.shieldActive) {
            return;
        }

        if (traveller.raceDone) {
            return;
        }

        camShaker.Shake(SHAKE_POWER, SHAKE_SHOCKS, SHAKE_DURATION);
    }

}
