// Stand-in for the Unity 4 engine (UnityEngine): GUIUtility, the GUI matrix helpers.
namespace UnityEngine
{
	public class GUIUtility
	{
		/// <summary>Turns the following GUI by angle degrees around pivotPoint (GUI coordinates).</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = pivotPoint;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
