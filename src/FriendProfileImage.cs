/*
 * Passes a player's Facebook id to the quad controller that shows their picture, and shifts every
 * listed renderer's sorting order by the given amount.
 */
using UnityEngine;

public class FriendProfileImage : MonoBehaviour 
{
	[SerializeField] private FacebookTextureQuadController m_facebookTextureQuadController;
	[SerializeField] private Renderer[] m_renderers;

	public void SetUp(PlayerStatusModel statusModel)
	{
		m_facebookTextureQuadController.SetUp(statusModel.FacebookId);
	}

	public void IncrementDepth(int incrementBy)
	{
		for (var i = 0; i < m_renderers.Length; i++)
		{
			var renderer = m_renderers[i];
			renderer.sortingOrder = renderer.sortingOrder + incrementBy;
		}
	}
}
