using UnityEngine;

/// <summary>
/// Energy lives between 0 and 100; every change is clamped into that range.
/// </summary>
public class EnergyControl : MonoBehaviour {

    private const float DEFAULT_ENERGY_RECOVERY = 5;
    private const float MAX_ENERGY = 100;

    private float _energy = 100;
    public float energyRecoverySpeed = DEFAULT_ENERGY_RECOVERY;

    public float energyPercentage {
        get {
            // Fraction of full energy, e.g. 25 gives 0.25.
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

        // Spending energy also resets the recovery speed to its default.
        energyRecoverySpeed = DEFAULT_ENERGY_RECOVERY;
    }

    public bool notMax() {
        return _energy < MAX_ENERGY;
    }

    public void StartSuperEnergyConserver() {
    }
}
