/*
 * Restarts the assigned animation from its beginning every time the object is enabled.
 */
using UnityEngine;

public class PlayAnimationOnEnable : MonoBehaviour 
{
	[SerializeField]
	private Animation m_animation;

	private void OnEnable()
	{
		m_animation.Rewind();
		m_animation.Play();
	}
}
