/*
 * Plays the assigned tk2d sprite animator whenever Hop is called.
 */
using UnityEngine;

public class FrogAnim : MonoBehaviour
{
	[SerializeField] private tk2dSpriteAnimator m_spriteToAnim;

	public void Hop()
	{
		m_spriteToAnim.Play();
	}
}
