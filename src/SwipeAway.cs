/*
 * Lets a touched item be dragged horizontally, then either flung away or snapped back on release.
 * While pressed, Update moves the object to follow the pointer's x offset once that offset passes
 * 32 pixels, recording per-frame velocities in a rolling window. On release, the average velocity
 * decides the outcome. If its magnitude is above m_minVelocityToFly, the object keeps moving at
 * that speed for m_flyAwayTime and then OnSwipeAway is invoked. Otherwise the object eases its
 * local x back to zero over m_snapBackTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeAway : MonoBehaviour 
{
	[SerializeField]
	private float m_flyAwayTime = 0.2f;	
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private float m_snapBackTime;
	[SerializeField]
	private float m_minVelocityToFly = 1000;
	[SerializeField]
	private int m_numFramesToAvgOver = 30;
	
	private bool m_pressed;
	private float m_lastPosition;
	private Vector3 m_initialTouchPosition;
	private List<float> m_velocities;
	private float Velocity
	{
		get
		{
			// Returns the mean of the stored samples, or 0 when none have been recorded yet.
			if (m_velocities.Count > 0)
			{
				float avgVelocity = 0;
				m_velocities.ForEach(f =>
				{
					avgVelocity += f;
				});
				
				return avgVelocity/m_velocities.Count;
			}
			
			return 0;
		}
	}
	
	public System.Action OnSwipeAway;
	
	private void Start() 
	{
		m_velocities = new List<float>();
		m_uiItem.OnDown += HandleOnDown;
		m_uiItem.OnRelease += HandleOnRelease;
	}
	
	private void HandleOnDown()
	{
		m_pressed = true;
		// get initial position for drag 
		m_initialTouchPosition = Input.mousePosition;
	}
	
	private void HandleOnRelease()
	{
		m_pressed = false;
		
		if (Mathf.Abs(Velocity) > m_minVelocityToFly)
		{
			// fly off to the side
			StartCoroutine(FlyAway());
		}
		else
		{
			// snap back
			StartCoroutine(SnapBack());
		}
	}
	
	private void Update()
	{
		if (m_pressed)
		{
			Vector3 diff = Input.mousePosition - m_initialTouchPosition;
			float newX = diff.x;
			// Movement inside the 32 pixel dead zone recentres the object instead. For example, a
			// drag to x=100 and then back to x=20 resets local x to 0.
			if (Mathf.Abs(newX) >= 32)
			{
				// m_lastPosition is reset to 0 whenever the item is not pressed, so the first
				// sample past the dead zone measures the whole jump from zero.
				float moveX = newX - m_lastPosition;
				float velocity = moveX / Time.deltaTime;
				
				m_velocities.Add(velocity);
				// Keeps only the most recent m_numFramesToAvgOver samples by dropping the oldest
				// one.
				if (m_velocities.Count > m_numFramesToAvgOver)
				{
					m_velocities.RemoveAt(0);
				}
				
				// move it like the area is a drag thing
				
				Vector3 newPos = transform.position;
				newPos.x = newX;
				
				transform.position = newPos ;
				
				m_lastPosition = newX;
			}
			else
			{
				// reset it to the middle (e.g. when going from right then quickly to left)
				Vector3 pos = transform.localPosition;
				pos.x = 0;
				transform.localPosition = pos;
			}
		}
		else
		{
			m_lastPosition = 0;
		}
	}
	
	private System.Collections.IEnumerator SnapBack()
	{
		// if not flying out, move horizontal pos to zero
		Vector3 initialPosition = transform.localPosition;
		Vector3 targetPosition = initialPosition;
		targetPosition.x = 0;
		
		float progress = 0;
		while (progress <= 1)
		{
			transform.localPosition = Vector3.Lerp(initialPosition, targetPosition, progress);	
			progress += Time.deltaTime/m_snapBackTime;
			yield return null;
		}
		transform.localPosition = targetPosition;
	}
	
	private System.Collections.IEnumerator FlyAway()
	{
		float timeTaken = 0;
		while (timeTaken < m_flyAwayTime)
		{
			transform.position += Vector3.right * Velocity * Time.deltaTime;	
			timeTaken += Time.deltaTime;
			yield return null;
		}
		
		// OnSwipeAway must be assigned by this point, because it is invoked without a null check.
		OnSwipeAway();
	}
}
