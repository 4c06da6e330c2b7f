/*
 * Tilts the chopper's graphic toward its motion. Speed sets how far it leans, reaching the full
 * angle at maxPitchSpeed or maxRollSpeed. The dot of the flat motion direction with the flat
 * forward or left axis sets the sign and share of pitch and roll.
 */
using UnityEngine;

public class ChopperBank : MonoBehaviour
{
	public Transform chopperRoot;
	public Transform graphic;

	private VelocityTracker velo;

	public float maxPitchAngle = 30f;
	public float maxPitchSpeed = 50f;
	public float maxRollAngle = 30f;
	public float maxRollSpeed = 50f;

	private void Start()
	{
		this.velo = new VelocityTracker(this.chopperRoot, true);
	}
	
	private void Update()
	{
		//-------------------------pitch-------------------
		float pitch = 0f;

		float mag = this.velo.velocity.magnitude;

		Vector3 fwd = this.chopperRoot.forward.FlattenY();
		Vector3 motionNormalized = this.velo.velocity.normalized.FlattenY();

		//How much are we moving toward the pointed direction
		float dot = Vector3.Dot(fwd, motionNormalized);

		// Example: speed 25 against maxPitchSpeed 50, moving straight ahead, gives 0.5 × 1 × 30 =
		// 15 degrees of pitch.
		pitch = Mathf.Clamp(mag/this.maxPitchSpeed, 0f, 1f);
		pitch *= dot;
		pitch *= this.maxPitchAngle;

		//-------------------------roll--------------------
		float roll = 0f;

		Vector3 left = (-chopperRoot.right).FlattenY();

		dot = Vector3.Dot(left, motionNormalized);

		roll = Mathf.Clamp(mag/this.maxRollSpeed, 0f, 1f);
		roll *= dot;
		roll *= this.maxRollAngle;

		// Eases toward the target tilt each frame instead of snapping to it.
		this.graphic.localRotation = Quaternion.Lerp(this.graphic.localRotation, Quaternion.Euler(pitch, 0f, roll), Time.deltaTime*2f);
	}
}
