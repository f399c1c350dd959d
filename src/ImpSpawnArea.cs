/*
 * Inspector-set limits for one imp area: the total number of imps, how many may walk, and the
 * radius they spread over.
 */
using UnityEngine;

public class ImpSpawnArea : MonoBehaviour {
	[SerializeField] private int m_maxImps;
	[SerializeField] private float m_maxRadius;
	[SerializeField] private int m_maxMovingImps;

	public int GetMaxImps()
	{
		return m_maxImps;
	}

	public float GetMaxRadius()
	{
		return m_maxRadius;
	}

	public int GetMaxMovingImps()
	{
		return m_maxMovingImps;
	}
}
