/*
 * Shares a composited picture with a caption, either through the Android native share intent or by
 * uploading it to the logged-in Facebook user's photos, and reports the outcome to a callback. The
 * picture comes from a coroutine on the logo compositer. Native sharing writes the picture to a
 * temporary PNG in persistent data, and OnDestroy deletes that file. The Facebook path logs in if
 * needed, waits for the login and then the upload, and passes the request's result on.
 */
using System.Collections;
using UnityEngine;
using Facebook.Unity;
using ZalviZo;
using System;

public class SocialSharer : Singleton<SocialSharer>
{
		private bool m_shareCancelledOrError;
		private bool m_shareSucceeded;

		[SerializeField]
		private Diffusion m_diffusionPrefab;

		private static string s_tempFileName = "TempFunnyPicture.png";
		
	public IEnumerator ShareImageCoroutine(string caption, bool doNativeShare, Action<bool> callback)
	{
		Texture2D funnyTexture = null;

		yield return StartCoroutine(
		FunnyPictureLogoCompositer.Instance.GetFunnyPictureComposite(
			(tex) =>
			{
					funnyTexture = tex;
				}));

	 	// success stays false when no picture is produced, so the callback then receives false.
	 	bool success = false;
		Action<bool> successCallback = 
			(result) =>
			{
				success = result;
			};

        if (funnyTexture != null)
        {
            var pathToImage = DataPathResolver.persistentDataPath + "/" + s_tempFileName;
            byte[] funnyBytes = funnyTexture.EncodeToPNG();
            if(doNativeShare)
            {
                // The intent needs a file on disk; the receiving app reads it later, so it is
                // deleted when the sharer is destroyed.
                FileSystem.Provider.WriteAllBytes(pathToImage, FileSystem.FileType.SaveData, funnyTexture.EncodeToPNG());
            }
						
			if (doNativeShare)
			{
				ShareNativeAndroid(caption, pathToImage, successCallback);
			}
			else
			{
				yield return StartCoroutine(ShareWithFacebookAPI(caption, funnyBytes, successCallback));
			}

			// The composite texture is destroyed once the chosen share path has finished.
			Destroy(funnyTexture);
        }

		callback(success);
    }

	private void OnDestroy()
	{
		var pathToImage = DataPathResolver.persistentDataPath + "/" + s_tempFileName;
		if (FileSystem.Provider.Exists(pathToImage, FileSystem.FileType.SaveData))
		{
			FileSystem.Provider.Delete(pathToImage, FileSystem.FileType.SaveData);
		}
	}

	private void ShareNativeAndroid(string caption, string imagePath, Action<bool> successCallback)
	{
		EtceteraAndroid.shareImageWithNativeShareIntent(imagePath, caption);
		// Success is reported as soon as the intent is launched.
		successCallback(true);
	}

	private IEnumerator ShareWithFacebookAPI(string caption, byte[] funnyBytes, Action<bool> successCallback)
	{
		if (!FB.IsLoggedIn)
		{
			// Login is started without waiting for it, and the loop below does the waiting.
			UserManager.Instance.DoFacebookLogIn(null, true);
		}

		// wait for facebook while its logging us in
		while (FacebookManager.Instance.IsLoggingIn())
		{
			yield return null;
		}

		if (FB.IsLoggedIn)
		{
			var apiReq = "me/photos";

			var formData = new WWWForm();
			formData.AddBinaryData("image", funnyBytes, "FunnyPicture.png");
			formData.AddField("caption", caption);

			var apiWaiter = new FacebookAPIWaiter(apiReq, formData);

			//Wait for the facebook api call to return
			while (!apiWaiter.IsDone())
			{
				yield return null;
			}

			successCallback(apiWaiter.WasSuccess());
		}
		else
		{
			// The user is still logged out after the login attempt, so the share reports false.
			successCallback(false);
		}
	}
}
