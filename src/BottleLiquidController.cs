using UnityEngine;

/// <summary>
/// Drives one bottle's liquid: picks per-frame stencil materials from its screen grid cell, tilts
/// the liquid toward device gravity and feeds two wobble animations and a swish value to the shader
/// through vertex colours.
/// </summary>
public class BottleLiquidController : MonoBehaviour
{
	[SerializeField] float m_amplitudeAttackRate = 8;
	[SerializeField] float m_amplitudeDecayRate = 8;
	[SerializeField] float m_maxAmplitudeScale = 0.5f;
	[SerializeField] float m_animationRate = 1;
	[SerializeField] float m_accelerationSpeed = 200;
	[SerializeField] float m_damping = 2;
	[SerializeField] float m_swishDamping = 4;
	[SerializeField] float m_swishAcceleration = 1;
	[SerializeField] Transform m_liquidTransform;
	[SerializeField] Renderer []m_stencilRenderers;
	[SerializeField] Shader m_simpleShader;
	[SerializeField] Shader m_complexShader;

	/// <summary>
	/// Exactly two slots, because LateUpdate writes the first anim's progress to red and the
	/// second's to green.
	/// </summary>
	private ActiveAnim []m_anims = new ActiveAnim[2]{new ActiveAnim(),new ActiveAnim()};
    float m_previousSwish = 0;
    int m_rendererIndex;
    Vector3 m_downDir = new Vector3();
    float m_gravKick = 0.0F;
    private Vector3 m_gravAcceleration = new Vector3();
    private Vector3 m_gravPos = new Vector3();
    private Mesh m_meshInstance;
    float m_liquidVertAlpha;
    bool m_noShaderSupport;
    private Color[] m_colorArray;

    private class ActiveAnim
    {
    	public bool m_enabled; 
    	public float m_progress;
    	public float m_amplitude;
    	public bool m_reverse;
    	public float m_speed;

    	public void Clear()
    	{
    		m_enabled = false; 
    		m_progress = 0;
    		m_amplitude = 0;
    		m_reverse = false;
    		m_speed = 0;
    	}
    };

    StencilValueHolder m_stencilHolder;
    SetLiquidAngle m_setLiquidAngle;
    Transform m_cachedTransform;
	/// <summary>
	/// Expects m_stencilRenderers to hold at least three entries: stencil, liquid and bubbles, in
	/// that order.
	/// </summary>
	void Awake()
	{
        m_cachedTransform = transform;
        m_stencilHolder = ZalviZo.Singleton<StencilValueHolder>.Instance;
        m_setLiquidAngle = ZalviZo.Singleton<SetLiquidAngle>.Instance;

        // clone the mesh
        m_meshInstance = (Mesh)GameObject.Instantiate(m_stencilRenderers[1].GetComponent<MeshFilter>().mesh);
 
        // One colour per vertex; every vertex gets the same value, so the shader reads the
        // animation state from any vertex.
        m_colorArray = new Color[m_meshInstance.vertices.Length];
        m_meshInstance.colors = m_colorArray;
        m_meshInstance.UploadMeshData(false);
		m_stencilRenderers[1].GetComponent<MeshFilter>().sharedMesh = m_meshInstance;

		// check shaders are supported, and use the non animated shader set if not
		if (m_complexShader == null || !m_complexShader.isSupported)
		{
			m_noShaderSupport = true;
		}
	}

	void OnEnable()
	{
		m_anims[0].Clear();
		m_anims[1].Clear();
		// Runs one update immediately so materials and rotation are correct on the first rendered
		// frame, before the swish and kick state is reset.
		LateUpdate();
		m_previousSwish = 0;
		m_gravKick = 0;
	}

	public void SetLiquidAlphaVal(float laV)
	{
		m_liquidVertAlpha = laV;
	}

	void OnDisable()
	{
	}

	public void SetAngle(float ang)
	{
		m_liquidTransform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
	}

    /// <summary>
    /// Ignored while that slot is playing; a reversed kick starts at progress 1 and runs down to 0.
    /// </summary>
    public void KickAnim(int anim, bool reverse)
    {
    	if (!m_anims[anim].m_enabled)
    	{
    		
			m_anims[anim].m_enabled = true;
			m_anims[anim].m_progress = reverse ? 1 : 0;
			m_anims[anim].m_reverse = reverse;
			m_anims[anim].m_speed = Random.Range(0.9f, 1.1f);
		}

    }

	public void Left()
	{
		m_gravKick = -50.0f;
	}

	public void Right()
	{
		m_gravKick = 50.0F;
	}

	/// <summary>
	/// Starts the first idle slot; if none is idle, restarts the first active one that is still in
	/// its early half, and does nothing when both are past it.
	/// </summary>
	public void KickAny()
	{
		foreach(var anim in m_anims)
    	{
    		if (!anim.m_enabled)
    		{
    			anim.m_enabled = true;
				anim.m_progress = 0;
				anim.m_reverse = false;
				anim.m_speed = Random.Range(0.9f, 1.1f);
			
    			break;
    		}
    		else
    		{
    		// An active animation can still be restarted: one playing forwards that has not yet
    		// passed the half way point, or one playing backwards that is still above half way.
    			if (anim.m_progress < 0.5F && !anim.m_reverse)
    			{
    				anim.m_progress = 0.0F;
    				break;
    			}
    			else if (anim.m_progress > 0.5F && anim.m_reverse)
    			{
    				anim.m_progress = 1.0F;
    				break;
    			}
    		}
    	}
    }

    /// <summary>
    /// With fullSimulation off the liquid snaps straight to gravity; otherwise a damped spring
    /// follows it, with bump kicks and a lagging swish.
    /// </summary>
    void DoLiquidUpdate(bool fullSimulation, float timeMult)
	{
		float timeFor60FPS = timeMult * Time.deltaTime;
		Vector3 gravPos = m_setLiquidAngle.GetGravPos();

		if (fullSimulation)
		{
			Vector3 norm = m_setLiquidAngle.GetNorm();
			
			if (m_setLiquidAngle.WasVerticalBump())
			{
				KickAny();
			}
			else if (m_setLiquidAngle.WasHorizontalBump())
			{
				if (Random.Range(0, 2) == 0)
				{
					Left();
				}
				else
				{
					Right();
				}
			}
		
			// Kick decays about 10x per second, e.g. 50 drops to roughly 42 after one 1/60 s
			// frame.
			m_gravKick -= m_gravKick * Time.deltaTime * 10.0F * timeMult;

			m_gravAcceleration += m_gravKick * norm * timeFor60FPS;   // acceleration along the vector from the centre gravity in screen space

			m_downDir = gravPos; // temp code to make it a repush to fall when back y facing upright
			if (m_downDir.sqrMagnitude > 0.0F)
			{
				// pull to centre

			
				Vector3 pullToCentreAcceleration = m_downDir - m_gravPos.normalized;
		
				m_gravAcceleration += pullToCentreAcceleration * timeFor60FPS * m_accelerationSpeed;
			}
			// damping
			m_gravAcceleration -= m_gravAcceleration * timeFor60FPS * m_damping;


			// set the velocity 
			m_gravPos += m_gravAcceleration * timeFor60FPS;
			
			// Keeps m_gravPos a unit direction, so only its angle matters for the rotation below.
			m_gravPos.Normalize();
            // calculate the "swish", a delayed version of the gravity at a lower frequency and multiply it by
            // the normal to get the amount of
            float swish = Vector3.Dot(m_gravPos - m_downDir, norm);
            m_previousSwish += (swish - m_previousSwish) * timeFor60FPS * m_swishAcceleration;
            // add in a momentum/damping, otherwise you will just get the default swish at a low frequency                
            m_previousSwish -= m_previousSwish * timeFor60FPS * m_swishDamping;            

            // LookRotation with up = -m_gravPos turns the liquid so its downward side faces
            // gravity.
            m_liquidTransform.rotation = Quaternion.LookRotation(Vector3.forward, -m_gravPos);
		}
		else
		{
			m_gravPos =  gravPos;
			m_liquidTransform.rotation = Quaternion.LookRotation(Vector3.forward, -m_gravPos);
		}
	}

	/// <summary>
	/// Cells are 92 units wide with a 46 offset, so x = 0 falls in cell 101 and x = 47 in cell 102.
	/// </summary>
	private int GetGridX()
	{
		// the grids range from 99 to 107, though due to the fact that grids go in multiples of 23
        // (smallest bottle drawing size) then max and min can overlap. To remove the risk
        // of overlapping grid values, remove 46 width from total width. This moves scale
        // from 46 wide to 92 wide
		int gridX = 100+Mathf.CeilToInt((m_cachedTransform.position.x+46.0f)/92.0f);
		return gridX;
	}

	private int GetGridY()
	{
		int gridY = 100+Mathf.CeilToInt(m_cachedTransform.position.y/92.0f);
		return gridY;
	}

	private int GetRefIndex()
	{
		return m_stencilHolder.GetRefIndex(GetGridX(), GetGridY());
	}

    public void LateUpdate()
    {
        bool useComplexShader = !m_noShaderSupport;

        // Must be called once per frame per bottle: GetRefIndex marks the cell as used, so a
        // second call the same frame returns a different index.
        int refIndex = GetRefIndex();
        m_stencilRenderers[0].sharedMaterial = m_stencilHolder.GetStencilMaterial(refIndex);
        m_stencilRenderers[2].sharedMaterial = m_stencilHolder.GetBubbleMaterial(refIndex);

        const float timeMult = 1.0F;
        DoLiquidUpdate(useComplexShader, timeMult);

  
        Color finalColour = new Color(0, 0, 0, m_liquidVertAlpha);

        if (useComplexShader)
        {
	        int counter = 1;
	        foreach(var anim in m_anims)
	        {
		    	if (anim.m_enabled)
		    	{
		    		anim.m_amplitude += Time.deltaTime * m_amplitudeAttackRate;
		    		if (anim.m_amplitude > 1.0F)
		    			{ anim.m_amplitude = 1.0F; }

		    		// changing shader shows same darker liquid on the edge of the jam
		    		if (!anim.m_reverse)
		    		{
			    		
			    		anim.m_progress += Time.deltaTime * m_animationRate * anim.m_speed;
			    		if (anim.m_progress > 1.0F)
			    		{
			    			anim.m_progress = 1.0F;
			    			anim.m_enabled = false;
			    		}
			    	}
			    	else
			    	{
			    		anim.m_progress -= Time.deltaTime * m_animationRate * anim.m_speed;
			    		if (anim.m_progress < 0.0F)
			    		{
			    			anim.m_progress = 0.0F;
			    			anim.m_enabled = false;
			    		}
			    	}
			    }
		    	else
		    	{

		    		anim.m_amplitude -= Time.deltaTime * m_amplitudeDecayRate;
		    		if (anim.m_amplitude < 0.0F)
		    		{
		    	 		anim.m_amplitude = 0.0F;
		    	 	}
		    	}
			    

		    	if (counter == 1)
		    	{
		    		finalColour.r = anim.m_progress;
		    	}
		    	else if (counter == 2)
		    	{
		    		finalColour.g = anim.m_progress;
		    	}
		    	counter++;
	    	}

	    	// Maps swish from the range -2..2 onto the 0..1 blue channel, centred on 0.5.
	    	finalColour.b = Mathf.Clamp((m_previousSwish / 2.0F) + 0.5F, 0.0F, 1.0F);
	    	// override current simple shader with the animated complex version
			m_stencilRenderers[1].sharedMaterial = m_stencilHolder.GetLiquidMaterialComplex(refIndex);
			// These materials are shared by every bottle with the same ref index, so this sets the
			// value for all of them.
			m_stencilRenderers[1].sharedMaterial.SetFloat("_AmplitudeMax1", m_maxAmplitudeScale);
			m_stencilRenderers[1].sharedMaterial.SetFloat("_AmplitudeMax2", m_maxAmplitudeScale);
		}
		else
		{
			m_stencilRenderers[1].sharedMaterial = m_stencilHolder.GetLiquidMaterial(refIndex);
		}

       	for(int i = 0; i<m_colorArray.Length; ++i)
       	{
       		m_colorArray[i] = finalColour;
       	}

        // Reassigning colours is needed to push the changed array back to the mesh.
        m_meshInstance.colors = m_colorArray;
		m_stencilRenderers[1].GetComponent<MeshFilter>().sharedMesh = m_meshInstance;
	}
}
