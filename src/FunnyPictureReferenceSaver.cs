/*
 * On Start, registers for the FunnyPicture asset and saves the downloaded asset's path under
 * FunnyPictureFilename; the callback always returns true.
 */
using UnityEngine;

using ZalviZo;

public class FunnyPictureReferenceSaver : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		AssetVersionCatalogue.Instance.RegisterForAsset("FunnyPicture", FunnyPictureAdded, null );
	}
	
	bool FunnyPictureAdded( DownloadableAsset da )
	{
		if( da != null )
		{
			PlayerPrefsWrapper.SetString("FunnyPictureFilename", da.GetPath());
		}

		return true;
	}
}
