/// <summary>
/// Turns on the ShieldControl found under the picker when caught.
/// </summary>
public class PickupEffect_SelsarexShield : PickupEffect
{
    public override void OnPickup(RoadTraveller picker)
    {
	    picker.GetComponentInChildren<ShieldControl>().EnableShield();
    }
}
