/*
 * Bobs the object along its own up axis each frame; phase sets the sine's rate and amplitude sets
 * the step size.
 */
using UnityEngine;

public class Bob : MonoBehaviour
{
	public float amplitude = 5;
	public float phase = 1;

	private Transform _trans;
	private Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}

	void Update()
	{
		float y = Mathf.Sin(Time.time * phase) * amplitude * Time.deltaTime;
		trans.position += trans.up * y;
	}
}
