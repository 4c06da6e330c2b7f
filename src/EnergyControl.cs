/*
 * Keeps a player's energy between 0 and 100 and reports it as a fraction of that maximum. Adding
 * or spending energy clamps the value back into range, and spending also resets the recovery speed
 * to its default. A restartable coroutine holds energy at the maximum every frame for a fixed
 * time.
 */
using UnityEngine;
using System.Collections;

public class EnergyControl : MonoBehaviour {

    private const float DEFAULT_ENERGY_RECOVERY = 5;
    private const float MAX_ENERGY = 100;
    private const float SUPER_ENERGY_DURATION = 5;

    private float _energy = 100;
    public float energyRecoverySpeed = DEFAULT_ENERGY_RECOVERY;

    public float energyPercentage {
        get {
            // Returns a value from 0 to 1; for example, 50 energy gives 0.5.
            return _energy / MAX_ENERGY;
        }
    }


    public void addEnergy(float energy) {
        _energy += energy;
        _energy = Mathf.Clamp(_energy, 0, MAX_ENERGY);
    }
    public void useEnergy(float energy) {
        _energy -= energy;
        _energy = Mathf.Clamp(_energy, 0, MAX_ENERGY);

        energyRecoverySpeed = DEFAULT_ENERGY_RECOVERY;
    }

    public bool notMax() {
        return _energy < MAX_ENERGY;
    }

    /// <summary>
    /// Keeps energy full for SUPER_ENERGY_DURATION seconds, so boosting costs nothing meanwhile; a
    /// second pickup restarts the time.
    /// </summary>
    public void StartSuperEnergyConserver() {
        StopCoroutine("SuperEnergyConserver");
        StartCoroutine("SuperEnergyConserver");
    }

    IEnumerator SuperEnergyConserver() {
        // The loop tests the Timer's own bool conversion. Each pass refills energy and waits one
        // frame, so any useEnergy call in that window is undone on the next frame.
        for (var t = new Timer(SUPER_ENERGY_DURATION); t; ) {
            _energy = MAX_ENERGY;
            yield return null;
        }
    }
}
