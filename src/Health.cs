/*
 * Starts hit points at 100 in Awake. Kill drops them to zero, fires onDeath, destroys the object
 * and ends the game.
 */
using UnityEngine;

public class Health : MonoBehaviour {

    public event System.Action onDeath = delegate {  };
    
    public const int MAX_HEALTH = 100;

    public bool alive {
        get {
            return points > 0;
        }
    }

    public int points { get; private set; }

    private Game game;

    void Awake() {
        points = MAX_HEALTH;
        game = Hierarchy.GetComponentWithTag<Game>();
    }

	public void Kill () {

        // After the first call, points is 0 and alive is false, so repeat calls do nothing.
        if (!alive) {
            return;
        }

        points = 0;
        onDeath();
        Destroy(gameObject);

        game.EndGame();
	}
}
