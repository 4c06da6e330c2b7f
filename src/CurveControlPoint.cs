using UnityEngine;

/// <summary>
/// An authored point of a CurveObject: its handles lie along tangentDirection, ctrlIn units behind
/// and ctrlOut units ahead of the position.
/// </summary>
[System.Serializable]
public class CurveControlPoint
{
	public Vector3 position;
	public Vector3 tangentDirection;
	public float ctrlIn;
	public float ctrlOut;

	public Vector3 inPoint { get { return position - tangentDirection * ctrlIn; } }
	public Vector3 outPoint { get { return position + tangentDirection * ctrlOut; } }

	public CurveControlPoint(Vector3 position, Vector3 direction)
	{
		this.position = position;
		tangentDirection = direction;
	}

	/// <summary>
	/// Turns the point around: the tangent reverses and the handles swap.
	/// </summary>
	public void Invert()
	{
		tangentDirection = -tangentDirection;
		float t = ctrlIn;
		ctrlIn = ctrlOut;
		ctrlOut = t;
	}
}
