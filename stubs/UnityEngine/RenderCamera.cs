// Stand-in for the Unity 4 engine (UnityEngine): Camera. Its settings are plain state and Render
// draws nothing; the perspective projection (world to screen, visibility) is computed for real.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float fixedAspect;	// 0 while not set

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		// The screen's width over height unless set.
		public float aspect {
			get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		// The first enabled camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) {
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public void Render() { }

		public void SetReplacementShader(Shader shader, string replacementTag) { }

		// Screen pixels, bottom-left origin; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = ToCameraSpace(position);
			float halfH = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			return new Vector3((p.x / (p.z * halfW) + 1f) * 0.5f * Screen.width, (p.y / (p.z * halfH) + 1f) * 0.5f * Screen.height, p.z);
		}

		Vector3 ToCameraSpace(Vector3 position)
		{
			return Quaternion.Inverse(transform.rotation) * (position - transform.position);
		}

		// Sphere against the view frustum (near, far and the four side planes).
		internal bool SeesSphere(Vector3 center, float radius)
		{
			Vector3 p = ToCameraSpace(center);
			float halfH = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			return p.z > nearClipPlane - radius && p.z < farClipPlane + radius
				&& Mathf.Abs(p.x) - p.z * halfW <= radius * Mathf.Sqrt(1f + halfW * halfW)
				&& Mathf.Abs(p.y) - p.z * halfH <= radius * Mathf.Sqrt(1f + halfH * halfH);
		}
	}
}
