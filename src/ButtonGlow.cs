/*
 * Makes the image render with a copy of its material carrying a _Glow flag; SetGlow stores the
 * flag and marks the material dirty, so the UI rebuilds and calls GetModifiedMaterial.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGlow : MonoBehaviour, IMaterialModifier
{
	[HideInInspector]
	[SerializeField]
	Image m_img = null;
	public Image image { get { return m_img; } }
	public bool GlowEnabled;

	Material m_material;

	void Reset()
	{
		m_img = GetComponent<Image>();
	}

	public void SetGlow(bool e)
	{
		GlowEnabled = e;
		OnGlowChanged();
	}

	public void OnGlowChanged()
	{
		m_img.SetMaterialDirty();
	}

	public Material GetModifiedMaterial(Material baseMaterial)
	{
		// The copy is made once, from the first base material, and is reused on every later
		// rebuild.
		if (m_material == null)
			m_material = new Material(baseMaterial);
		m_material.SetInt("_Glow", GlowEnabled ? 1 : 0);
		return m_material;
	}
}
