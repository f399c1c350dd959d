/*
 * Each time the object is enabled, waits m_destroyTime seconds, then returns it to PoolManager's
 * pool or, if m_rePool is false, destroys it.
 */
using UnityEngine;
using System.Collections;

public class DestroySelfAfterTime : MonoBehaviour 
{	
	[SerializeField]
	private float m_destroyTime;

	[SerializeField]
	private bool m_rePool = true;

	private void OnEnable()
	{
		StartCoroutine(DestroySelf());
	}

	private IEnumerator DestroySelf()
	{
		yield return new WaitForSeconds(m_destroyTime);

		if(m_rePool)
		{
			ZalviZo.Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
