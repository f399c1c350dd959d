/*
 * Scales the picture renderer by screen size whenever the object is enabled. Start then loads the
 * saved picture file onto a copy of the material, keeps the object alive across a scene change and
 * loads Bootstrap. It waits for GameFlowCoordinator to exist and finish its initial load, plays an
 * animation and destroys itself a second later. GetProgress reports 0 before the load call and 1
 * after it.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using ZalviZo;

public class LoadInToGame : MonoBehaviour 
{
	[SerializeField]
	private Animation m_animToPlay;

	[SerializeField]
	private Renderer m_funnyPictureRenderer;

	private float m_progress;

	[SerializeField]
	private tk2dCamera m_camera;

	[SerializeField] private float m_imageSizePhone = 640.0f;
	[SerializeField] private float m_imageSizeTablet = 480.0f;

	/// <summary>
	/// Falls back to the tk2dCamera viewing this object's layer, which GetImageDisplaySize needs to
	/// read the orientation.
	/// </summary>
	private void Awake()
	{
		if (m_camera == null)
		{
			if (tk2dCamera.CameraForLayer(gameObject.layer) != null)
			{
				m_camera = tk2dCamera.CameraForLayer(gameObject.layer);
			}
			else
			{
				DebugLog.LogWarning("EnableObjectBasedOnOrientation :: GameObject " + gameObject.name + " is on layer " + gameObject.layer+", which has no tk2dCamera currently viewing it.");
			}
		}
	}

	private void OnEnable()
	{
		m_funnyPictureRenderer.transform.localScale = GetImageDisplaySize();
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		Texture2D lTex = new Texture2D (4, 4);
		string funnyPictureFilename = PlayerPrefsWrapper.GetString("FunnyPictureFilename");
		if (!string.IsNullOrEmpty (funnyPictureFilename)) 
		{
			try 
			{
				lTex.LoadImage (File.ReadAllBytes (funnyPictureFilename));
				lTex.Compress (true);
				// The loaded texture goes onto a copy of the material, so the source material is
				// left unchanged.
				Material mat = Instantiate( m_funnyPictureRenderer.material ) as Material;
				mat.mainTexture = lTex;
				m_funnyPictureRenderer.sharedMaterial = mat;
			}
			catch 
			{
				// Fail silently and just show the default logo
			}
		}

		yield return null;

		m_progress = 0.0f;
		// Kept alive across the level load so this coroutine keeps running into Bootstrap.
		DontDestroyOnLoad (gameObject);
		yield return null;
		Application.LoadLevel("Bootstrap");
		m_progress = 1f;

		//as we are loading the next level in the background wait till the game flow layer is ready.
		while( GameFlowCoordinator.Instance == null )
		{
			yield return null;
		}
		
		while( !GameFlowCoordinator.Instance.IsInitialLoadComplete() )
		{
			yield return null;
		}
		
		m_animToPlay.Play();
		yield return new WaitForSeconds(1.0f);
		
		Destroy( gameObject );
		// Textures created in code are not freed with the object, so this one is destroyed
		// explicitly.
		Destroy (lTex);
	}

	public float GetProgress()
	{
		return m_progress;
	}

	/// <summary>
	/// Portrait checks the width and any other orientation checks the height; above 750 pixels the
	/// tablet size is used. For example, a 1536x2048 portrait screen gives 480.
	/// </summary>
	private Vector3 GetImageDisplaySize()
	{
		float imageSize = m_imageSizePhone;

		DeviceOrientation platformOrientation = OrientationHelper.GetOrientationFromTk2dCamera(m_camera);
		
		if (platformOrientation == DeviceOrientation.Portrait ||platformOrientation == DeviceOrientation.PortraitUpsideDown)
		{
			if (Screen.width > 750)
			{
				imageSize = m_imageSizeTablet;
			}
		}
		else if (Screen.height > 750)
		{
			imageSize = m_imageSizeTablet;
		}

		return new Vector3(imageSize, imageSize, 1.0f);
	}
}
