/*
 * Forever waits m_delay seconds, then posts m_numToFire audio events, each picked at random from
 * m_audioEvents, through WingroveRoot.
 */
using UnityEngine;
using System.Collections;

public class StressAudio : MonoBehaviour 
{
	[SerializeField]
	private string[] m_audioEvents;
	[SerializeField]
	private float m_delay;
	[SerializeField]
	private int m_numToFire;
	
	IEnumerator Start () 
	{
		while(true)
		{
			yield return new WaitForSeconds(m_delay);
			
			int howMany = 0;
			
			while(howMany < m_numToFire)
			{				
				// Integer Random.Range excludes its maximum, so every index is reachable;
				// m_audioEvents must be non-empty.
				WingroveAudio.WingroveRoot.Instance.PostEvent(m_audioEvents[Random.Range(0, m_audioEvents.Length)]);
				
				howMany++;
				
			}
		}
		
		
	}
	
	
}
