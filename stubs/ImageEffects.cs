// Stand-in for Unity 4's standard image effects (Standard Assets: ImageEffectBase, DepthOfField34), plain: no pixels.
using UnityEngine;

/// <summary>
/// Base of the simple image effects: a shader and the material made from it on first use.
/// </summary>
public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;

	private Material m_Material;

	/// <summary>
	/// An effect without a shader cannot run and switches itself off.
	/// </summary>
	protected virtual void Start()
	{
		if (!shader) {
			enabled = false;
		}
	}

	protected Material material {
		get {
			if (m_Material == null) {
				m_Material = new Material(shader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}

	protected virtual void OnDisable()
	{
		if (m_Material) {
			DestroyImmediate(m_Material);
		}
	}
}

/// <summary>
/// Depth of field effect; the game only holds a reference to it (CityIntroCutscenePhase.dof).
/// </summary>
public class DepthOfField34 : MonoBehaviour
{
}
