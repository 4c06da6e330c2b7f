/*
 * Draws a two-point line from a source to a target, can keep the source pinned to a moving origin
 * each LateUpdate, and fades the line's material to clear before destroying its object. Create
 * instantiates a prefab and sets both points.
 */
using UnityEngine;
using System.Collections;

public class ParticleBeam : MonoBehaviour {

	public float texturePerMeter = 0.2f;

	public float trailSpeed = 1f;

	public float trailSize = 1f;

	public float deviation = 0.4f;

	public float fadeoutTime = 1f;

	public int animatedPointCount = 6;		// How many points on the line are dynamic
	public float fadeoutAfterTime;

	Renderer ren;

	float curOffset;
	LineRenderer _line;
	LineRenderer line {
		get {
			if ( _line == null ) {
				_line = GetComponent<LineRenderer>();
			}
			return _line;
		}
	}

	/// <summary>
	/// Waits fadeoutAfterTime first when it is positive, then lerps the color, alpha included, to
	/// transparent black over fadeoutTime.
	/// </summary>
	private IEnumerator FadeOut() {
		Color min = new Color(0, 0, 0, 0);
		Color cur = line.material.color;
		if(fadeoutAfterTime > 0) {
			Timer t = new Timer(fadeoutAfterTime);
			while(t) {
				yield return null;
			}
		}

		Timer timer = new Timer(fadeoutTime);
		while (timer) {
			// Reading line.material gives this renderer its own material instance, so the fade
			// does not change other beams.
			line.material.color = Color.Lerp(cur, min, timer.progress);
			yield return null;
		}

		Hierarchy.SafeDestroy(gameObject);
	}
	Vector3 src;
	Vector3 aimAt;
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt) {
		this.src = shootFrom;
		this.aimAt = aimAt;
		line.SetPosition(0, src);
		line.SetPosition(1, aimAt);
	}
	void Start() {
		// The fade starts with the beam, so its lifetime is fadeoutAfterTime plus fadeoutTime.
		StartCoroutine("FadeOut");
	}


	Transform origin;
	public void SetOrigin(Transform origin) {
		this.origin = origin;
	}
	void LateUpdate() {
		// Without an origin the points stay where SetPosition last put them; with one, only the
		// source follows it and the target keeps the last aimAt.
		if (origin == null) { return; }
		
		SetPosition(origin.position, aimAt);
	}
	

	public static ParticleBeam Create(GameObject prefab, Vector3 src, Vector3 aimAt) {
		// The prefab must carry a ParticleBeam; the object sits at the world origin and the line
		// points come from src and aimAt.
		GameObject instance = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		ParticleBeam beam = instance.GetComponent<ParticleBeam>();

		beam.SetPosition(src, aimAt);
		
		return beam;
	}
}
