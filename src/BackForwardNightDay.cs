/*
 * Start launches two endless coroutines, each moving a value back and forth between 0 and 1. One
 * blends the camera background from the night colour to the day colour and sets the material's
 * desaturation to the inverse of that value. The other moves this object's z between m_min and
 * m_max.
 */
using UnityEngine;
using System.Collections;

public class BackForwardNightDay : MonoBehaviour
{
	[SerializeField]
	Color m_night;
	[SerializeField]
	Color m_day;
	[SerializeField]
	Camera m_camera;
	[SerializeField]
	Material m_animMat;

	[SerializeField]
	float m_min;
	[SerializeField]
	float m_max;

	void Start()
	{
		StartCoroutine(BackForward());
		StartCoroutine(NightDay());
	}

	IEnumerator NightDay()
	{
		int dir = 1;
		float value = 0f;
		while(true)
		{
			// At 0.3 per second, one sweep from 0 to 1 takes about 3.3 seconds; any overshoot is
			// clamped and the direction flips.
			value += Time.deltaTime * dir * 0.3f;
			if(value > 1f)
			{
				value = 1f;
				dir = -1;
			}
			else if(value < 0f)
			{
				value = 0f;
				dir = 1;
			}
			m_camera.backgroundColor = Color.Lerp(m_night, m_day, value);
			m_animMat.SetFloat("_DesaturateFactor", 1f - value);
			yield return null;
		}	
	}

	IEnumerator BackForward()
	{
		int dir = 1;
		float value = 0f;
		while(true)
		{
			// At 0.2 per second, one sweep takes 5 seconds, so the movement drifts out of step
			// with the colour cycle.
			value += Time.deltaTime * dir * 0.2f;
			if(value > 1f)
			{
				value = 1f;
				dir = -1;
			}
			else if(value < 0f)
			{
				value = 0f;
				dir = 1;
			}
			transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(m_min, m_max, value));
			yield return null;
		}	
	}
}
