/*
 * Every frame, in edit mode too, scales this object uniformly to the camera's longer screen
 * extent, clamped to 20..4000.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StretchToLongestSide : MonoBehaviour 
{
	[SerializeField] private tk2dCamera m_camera;

	private void Update () 
	{
		float scale = Mathf.Clamp( Mathf.Max(m_camera.ScreenExtents.width, m_camera.ScreenExtents.height), 20f, 4000f );
		transform.localScale = Vector3.one * scale;
	}
}
