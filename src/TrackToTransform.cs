/*
 * Copies the tracked transform's world position every frame, leaving rotation and scale unchanged.
 */
using UnityEngine;

public class TrackToTransform : MonoBehaviour
{
	[SerializeField]
	private Transform m_transformToTrack;

	void Update ()
	{
		this.transform.position=m_transformToTrack.position;
	}
}
