/// <summary>
/// Gives the picker a fixed 15 energy through its energy control when caught.
/// </summary>
public class PickupEffect_Energy : PickupEffect
{
    const float ENERGY_BOOST = 15f;

    public override void OnPickup(RoadTraveller picker)
    {
        picker.energyControl.addEnergy(ENERGY_BOOST);
    }
}
