/// <summary>
/// Adds 100 energy to the picker, then starts its super energy conserver.
/// </summary>
public class PickupEffect_SuperSomething : PickupEffect
{
    public override void OnPickup(RoadTraveller picker)
    {
        picker.energyControl.addEnergy(100f);
        picker.energyControl.StartSuperEnergyConserver();
    }
}
