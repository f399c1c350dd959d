/*
 * Each LateUpdate rotates this object's world position about the x axis, by an angle that grows
 * with z beyond m_rotationOffset. It then places m_node at the result, turned to match. MapCurve
 * supplies the factor and offset through SetCurveData.
 */
using UnityEngine;

public class RelocateChildNode : MonoBehaviour 
{
	[SerializeField]
	Transform m_node;

	[SerializeField]
	float m_rotationFactor;
	[SerializeField]
	float m_rotationOffset;

	void LateUpdate()
	{
		// Example: z 20, offset 10, factor 0.05 gives 0.5 radians; the angle is 0 before the
		// offset and capped at 0.8 radians.
		float theta = Mathf.Min(Mathf.Max(transform.position.z - m_rotationOffset, 0f) * m_rotationFactor, 0.8f);

		// A rotation about the x axis: y' = cos·y − sin·z and z' = cos·z + sin·y, with x
		// unchanged.
		Vector3 newPos = new Vector3(transform.position.x, Mathf.Cos(theta)*transform.position.y - Mathf.Sin(theta)*transform.position.z, Mathf.Cos(theta)*transform.position.z + Mathf.Sin(theta)*transform.position.y);
	
		if(m_node != null)
		{
			m_node.transform.position = newPos;
			// The forward and up vectors are the z and y axes rotated by the same angle, so the
			// node tilts with the curve.
			m_node.transform.rotation = Quaternion.LookRotation(new Vector3(0f,-Mathf.Sin(theta), Mathf.Cos(theta)), new Vector3(0f, Mathf.Cos(theta), Mathf.Sin(theta)));
		}
	}

	public void SetNode(Transform t)
	{
		m_node = t;
	}

	public void SetCurveData(float factor, float offset)
	{
		m_rotationFactor = factor;
		m_rotationOffset = offset;
	}
}
