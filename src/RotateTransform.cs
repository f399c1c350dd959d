/*
 * Turns the transform each frame by m_speed degrees per second on each axis.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_speed;
	
	private void Update()
	{
		base.transform.localEulerAngles += m_speed * Time.deltaTime;
	}
}
