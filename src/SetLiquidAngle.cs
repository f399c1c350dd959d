/*
 * Each frame, reads the gyro and accelerometer to produce a screen-plane down vector, its
 * perpendicular, a damped glint value and bump flags. Getters return the results of the most
 * recent Update. The bump flags are cleared at the start of every Update, so they describe only
 * that frame.
 */
using UnityEngine;
/*
 *  This class calculates 2 things - the direction of gravity/fixed downwards
 * (in screen space) calculated from the phones current direction and acceleration
 * and also the glint direction, which is a variable value calcuated from the 
 * spin and exposed to the glint sprite animator.
 */
public class SetLiquidAngle : ZalviZo.Singleton<SetLiquidAngle>
{
    private Vector3 m_downDir = new Vector3();
    private Vector3 m_normDir = new Vector3();
    private Vector3 m_acceleration = new Vector3();
    
    [SerializeField]
    private float m_glintDirectionNormalised = 0.5f;
    [SerializeField]
    private float m_glintDamping = 1.0f;
    [SerializeField]
    private float m_glintResponse = 10.0F;
    [SerializeField]
    private float m_glintVelocityMax = 4.0F;    
    [SerializeField]
    private float m_glintThreshold = 1.2f;
    [SerializeField]
    private float m_bumpThresholdValue = 0;
    private float m_glintVelocity = 0.0F;
    private int m_frameCount = 0;
    bool m_wasVerticalBump;
    bool m_wasHorizontalBump;

    void Start()
    {
        m_downDir = Vector3.down;
        Input.gyro.enabled = true;
    }

    public int GetFrameCount()
    {
        return m_frameCount;
    }

    public void Update()
    {
        m_wasVerticalBump = false;
        m_wasHorizontalBump = false;
        // The counter cycles through 0 to 127, resetting as it reaches 128.
        ++m_frameCount;
        if (m_frameCount % 128 == 0)
        {
            m_frameCount = 0;
        }

        m_acceleration = Input.acceleration;
        Vector3 rota = Input.gyro.rotationRateUnbiased;
        
        
        m_downDir = Input.gyro.gravity.normalized;

        // A zero gravity reading normalises to a zero vector. That case, and a device lying nearly
        // flat (|z| > 0.8), both fall back to straight down.
        if (m_downDir.magnitude == 0.0F)
        {
            m_downDir = Vector3.down;
        }

        if (Mathf.Abs(m_downDir.z) > 0.8F)
        {
            m_downDir = Vector3.down;
        }

        // Dropping z and renormalising keeps the down vector in the screen plane.
        m_downDir.z = 0.0f;
        m_downDir.Normalize();

        // damping
        // return position to 0.5  
        float diff = 0.5f - m_glintDirectionNormalised;
        // diff is a spring back toward 0.5. It is reduced by velocity already heading that way and
        // clamped so it never overshoots the gap or flips sign.
        if (diff > 0)
        {
            diff = Mathf.Clamp(diff - (m_glintVelocity * 0.2f), 0, diff);
        }
        else
        {
            diff = Mathf.Clamp(diff - (m_glintVelocity * 0.2f), diff, 0);
        }
        // Spin about y beyond the threshold adds velocity in its direction. The scale 1.5 - |2(g -
        // 0.5)| is clamped to 1 near the centre and shrinks toward the edges: g = 0.9 gives 0.7.
        if (Mathf.Abs(rota.y) > m_glintThreshold)
        {
            m_glintVelocity += (Mathf.Abs(rota.y) - m_glintThreshold) * Mathf.Sign(rota.y) * m_glintResponse  * Mathf.Clamp01(1.5f - Mathf.Abs((m_glintDirectionNormalised -  0.5f) * 2.0f)); 
        }
        m_glintVelocity += diff;
   
        m_glintVelocity -= m_glintVelocity * m_glintDamping * Time.deltaTime;
        
        // clamped velocity
        m_glintVelocity = Mathf.Clamp(m_glintVelocity, -m_glintVelocityMax, m_glintVelocityMax);

        // diff
        m_glintDirectionNormalised += m_glintVelocity * Time.deltaTime;
        
        
        // Keeps the glint strictly inside (0, 1), so the frame computed from it stays within the
        // clip.
        m_glintDirectionNormalised = Mathf.Clamp(m_glintDirectionNormalised, 0.01f, 0.99f);

        // Perpendicular to down within the screen plane; BottleLiquidController applies its
        // sideways kicks along this vector.
        m_normDir = Vector3.Cross(m_downDir, Vector3.forward).normalized;

		// Acceleration above the threshold counts as a bump: vertical when its component along
		// down exceeds 0.5, horizontal otherwise. With a threshold of 0, any nonzero acceleration
		// qualifies.
		if (m_acceleration.sqrMagnitude > m_bumpThresholdValue*m_bumpThresholdValue)
		{
	        if (Mathf.Abs(Vector3.Dot(m_acceleration, m_downDir)) > 0.5F)
	        {
	        	m_wasVerticalBump = true;
	        }
	        else
	        {
	        	m_wasHorizontalBump = true;
	        }
    	}
    }

    public bool WasVerticalBump()
    {
    	return m_wasVerticalBump;
    }

    public bool WasHorizontalBump()
    {
    	return m_wasHorizontalBump;
    }

    public Vector3 GetGravPos()
    {
        return m_downDir;
    }

    public Vector3 GetNorm()
    {
        return m_normDir;
    }

    public Vector3 GetAcceleration()
    {
        return m_acceleration;
    }

    public float GetGlintDirectionNormalized()
    {
        return m_glintDirectionNormalised;
    }
}
