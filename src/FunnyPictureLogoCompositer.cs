/*
 * Refreshes the displayer's picture, waits for the end of the frame, renders m_camera into its
 * target texture and copies that into a new RGB24 texture of the same size, which it passes to the
 * callback. RenderTexture.active is swapped for the copy and restored afterwards, because
 * ReadPixels reads from the active render texture.
 */
using UnityEngine;
using System;
using System.Collections;
using ZalviZo;

public class FunnyPictureLogoCompositer : Singleton<FunnyPictureLogoCompositer> 
{	
	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private MeshRenderer m_meshRenderer;

	[SerializeField]
	private FunnyPictureDisplayer m_displayer;

	public IEnumerator GetFunnyPictureComposite( Action<Texture2D> callback )
	{
		m_displayer.RefreshFunnyPicture();
		yield return new WaitForEndOfFrame();

		RenderTexture currentRt = RenderTexture.active;
		RenderTexture.active = m_camera.targetTexture;
		m_camera.Render();

		Texture2D compositeTexture = new Texture2D( m_camera.targetTexture.width, m_camera.targetTexture.height, TextureFormat.RGB24, false );
		compositeTexture.ReadPixels( new Rect(0, 0, m_camera.targetTexture.width, m_camera.targetTexture.height), 0, 0, false );
		compositeTexture.Apply();

		RenderTexture.active = currentRt;
		callback.Invoke( compositeTexture );
	}
}
