/*
 * Keeps the curve and darkness shader parameters of every renderer under this object in step, and
 * gives the curve values to each RelocateChildNode below it. In play mode, Awake gives each
 * distinct shared material one cloned instance and points the renderers at it, so parameter writes
 * change the clones rather than the assets. In edit mode the renderers' own shared materials are
 * written instead. LateUpdate pushes the parameters every frame in play mode, or in the editor
 * when m_showInEditor is set. SetDarkness only stores values, which the next push applies.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MapCurve : MonoBehaviour
{
	[SerializeField, HideInInspector]
	float m_curveAmount;
	[SerializeField, HideInInspector]
	float m_curveOffset;

	[SerializeField]
	float m_darkDistance;
	[SerializeField]
	float m_darkLength;
	[SerializeField]
	Color m_desatColor;
	[SerializeField]
	float m_desatBrighten;
	/// <summary>
	/// Not serialized; it starts at 0, changes only through SetDarkness and feeds
	/// _DesaturateFactor.
	/// </summary>
	float m_darkAmount = 0f;

    [SerializeField]
    ShaderReplacementMap[] m_replacementMap;

	[SerializeField]
	Transform m_offsetTransform;

	public float GetCurveAmount()
	{
		return(m_curveAmount);
	}

	public float GetCurveOffset()
	{
		return(m_curveOffset);
	}

	Renderer[] m_curveRenderers;
	RelocateChildNode[] m_nodesToRelocate;
	/// <summary>
	/// Maps each original shared material to its single play-mode clone, so renderers that shared a
	/// material still share one clone.
	/// </summary>
	Dictionary<Material, Material> m_sharedMaterialInstances = new Dictionary<Material, Material>(); 

	[SerializeField, HideInInspector]
	bool m_showInEditor;

	void Awake()
	{
		RefreshRenderersAndLocators();

		bool replaceShader = false;
		if(Application.isPlaying)
		{
            foreach(var r in m_curveRenderers)
            {
                Material instanceMaterial = null;
                // For a material not seen yet, TryGetValue leaves instanceMaterial null, which
                // triggers the clone below.
                m_sharedMaterialInstances.TryGetValue(r.sharedMaterial, out instanceMaterial);
                if(instanceMaterial == null)
                {
                    instanceMaterial = Instantiate(r.sharedMaterial) as Material;
                    instanceMaterial.name = r.sharedMaterial.name + " batched clone";
                    m_sharedMaterialInstances[r.sharedMaterial] = instanceMaterial;
                }
                    
                // Assigning sharedMaterial rather than material stops Unity from making a
                // per-renderer copy, so all renderers with the same source keep one common clone.
                r.sharedMaterial = instanceMaterial;

                if(replaceShader && m_replacementMap != null)
                {
                    if(r.GetComponent<ParticleSystem>() != null)
                    {
                        r.enabled = false;
                    }
                    foreach(var map in m_replacementMap)
                    {
                        if(r.sharedMaterial.shader == map.m_source)
                        {
                            r.sharedMaterial.shader = map.m_target;
                        }
                    }
                }
            }
        }

		// This runs in edit mode too, so the relocators get the curve values even when no
		// materials are cloned.
		foreach(var r in m_nodesToRelocate)
		{
			r.SetCurveData(m_curveAmount, m_curveOffset);
		}
	}

    public void RefreshLocators()
    {
        // Collects the relocators again so that ones added since Awake also get the current curve
        // values.
        m_nodesToRelocate = GetComponentsInChildren<RelocateChildNode>();
        foreach(var r in m_nodesToRelocate)
        {
            r.SetCurveData(m_curveAmount, m_curveOffset);
        }
    }

    void LateUpdate()
    {
        if(m_showInEditor || Application.isPlaying)
        {
            AssignShaderParameters();
        }
    }

	public void AssignShaderParameters()
	{
        // Edit mode has no clones, so the renderers' shared materials are written directly, which
        // changes the material assets used in the editor.
        if(!Application.isPlaying)
        {
            foreach(var r in m_curveRenderers)
            {
				if(r != null)
				{
	                Material material = r.sharedMaterial;

					material.SetFloat("_RotFac", m_curveAmount);
					material.SetFloat("_RotOffset", m_curveOffset);
					material.SetFloat("_DarkDistance", m_darkDistance);
					material.SetFloat("_DarkLength", m_darkLength);
					material.SetColor("_DesaturateColor", m_desatColor);
					material.SetFloat("_DesaturateBrighten", m_desatBrighten);
					material.SetFloat("_DesaturateFactor", m_darkAmount);
					// _CameraZ takes the world z of m_offsetTransform each frame, so moving that
					// transform shifts the effect.
					material.SetFloat("_CameraZ", m_offsetTransform.position.z);
				}
            }
        }
        else
        {
            // Each clone is written once, however many renderers use it.
            foreach(var m in m_sharedMaterialInstances.Values)
            {
                m.SetFloat("_RotFac", m_curveAmount);
                m.SetFloat("_RotOffset", m_curveOffset);
                m.SetFloat("_DarkDistance", m_darkDistance);
                m.SetFloat("_DarkLength", m_darkLength);
                m.SetColor("_DesaturateColor", m_desatColor);
                m.SetFloat("_DesaturateBrighten", m_desatBrighten);
                m.SetFloat("_DesaturateFactor", m_darkAmount);
                m.SetFloat("_CameraZ", m_offsetTransform.position.z);
            }
        }
	}

    public void ResetShaderCurveParameters()
    {
        // Zeroes only the two curve parameters, on the renderers' current shared materials (the
        // clones in play mode); the next AssignShaderParameters call writes the stored values
        // back.
        foreach(var r in m_curveRenderers)
        {
            if(r != null)
            {
                r.sharedMaterial.SetFloat("_RotFac", 0f);
                r.sharedMaterial.SetFloat("_RotOffset", 0f);
            }
        }
    }

	public void SetDarkness(float distance, float amount)
	{
		m_darkDistance = distance;
		m_darkAmount = amount;
	}
	
	public void RefreshRenderersAndLocators()
	{
		// GetComponentsInChildren also includes this object itself.
		m_curveRenderers = GetComponentsInChildren<Renderer>();
		m_nodesToRelocate = GetComponentsInChildren<RelocateChildNode>();
	}

	public float GetDarknessDistance()
	{
		return(m_darkDistance);
	}
	
	public float GetDarknessAmount()
	{
		return(m_darkAmount);
	}

    [System.Serializable]
    class ShaderReplacementMap
    {
        [SerializeField]
        public Shader m_source;

        [SerializeField]
        public Shader m_target;
    }
}
