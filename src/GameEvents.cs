/*
 * A scene-wide hub of events that gameplay code subscribes to and invokes. It covers race finish
 * and game end, x-ray toggles, chopper and dropship signals carrying a Segment, boss arrival and
 * departure, pause, player spawn and segment entry. Access goes through instance.
 */
using UnityEngine;

public class GameEvents : MonoBehaviour
{
	
	// Singleton
	private static GameEvents _instance;
	/// <summary>
	/// Looks up a tagged GameEvents first and caches it; if none is found, it adds one to a new
	/// empty GameObject. Subscribers and invokers must reach the same instance, or events won't
	/// connect.
	/// </summary>
	public static GameEvents instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Hierarchy.GetComponentWithTag<GameEvents>();
			}
			if (_instance == null)
			{
				_instance = new GameObject().AddComponent<GameEvents>();
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// The fields are readonly, so each event object stays the same for the component's life and
	/// subscriptions made through it keep holding.
	/// </summary>
	public          readonly        EventInfo                   playerFinished                  = new EventInfo();
	public          readonly        EventInfo                   gameEnded                       = new EventInfo();
	
	public          readonly        EventInfo                   XRayActivated                   = new EventInfo();
	public          readonly        EventInfo                   XRayDeactivated                 = new EventInfo();
	public          readonly        EventInfo< Segment >        signalChopperForwards           = new EventInfo<Segment>();
	public          readonly        EventInfo< Segment >        signalChopperSideways           = new EventInfo<Segment>();
	
	public          readonly        EventInfo<Segment>          signalDropshipA                 = new EventInfo<Segment>();
	public          readonly        EventInfo<Segment>          signalDropshipB                 = new EventInfo<Segment>();
	
	public          readonly        EventInfo                   bossArrived                     = new EventInfo();
	public          readonly        EventInfo                   bossLeft                        = new EventInfo();

	public          readonly        EventInfo                   gamePaused                      = new EventInfo();
	public          readonly        EventInfo                   gameUnpaused                    = new EventInfo();

	public          readonly        EventInfo< GameObject >     playerSpawned                   = new EventInfo<GameObject>();
	
	public          readonly        EventInfo< Segment >        onEnteredNewSegment             = new EventInfo<Segment>();
}
