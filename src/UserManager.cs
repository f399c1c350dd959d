/*
 * Chains Facebook and Parse sign-in and sign-out as coroutines, guarded by IsBusy so only one runs
 * at a time. Calls made while busy are dropped without running their callback.
 */
using System.Collections;
using ZalviZo;

/*
 * UserManager:
 * 
 * This is a general controller script for interacting with the user. It is useful for performing domain-specific 
 * functions, such as logging out, logging in, etc.
 * 
 */

public class UserManager : Singleton<UserManager>
{
    public bool IsBusy { get; private set; }

	public void DoFacebookLogIn()
	{
        DoFacebookLogIn(null, false);
    }

    public void DoFacebookLogIn(System.Action callback)
    {
	    DoFacebookLogIn(callback, false);
	}

	/// <summary>
	/// Always passes user_friends as an additional Facebook parameter.
	/// </summary>
	public void DoFacebookLogIn(System.Action callback, bool withPublish)
	{
		if (!IsBusy)
        {
		    StartCoroutine(DoFacebookLogInCo(callback, withPublish, new string[] { "user_friends" }));
		}
	}
	
	public void DoFacebookLogOut()
    {
	    if (!IsBusy)
        {
		    StartCoroutine(DoFacebookLogOutCo(null));
		}
    }

    public void DoFacebookLogOut(System.Action callback)
    {
	    if (!IsBusy)
        {
		    StartCoroutine(DoFacebookLogOutCo(callback));
		}
	}

    /// <summary>
    /// Logs out of Parse first, after waiting for any save in progress, then waits for the Facebook
    /// login callback by polling a flag. Parse login follows only if Facebook login succeeded, and
    /// the connection flags are saved with a two-way server sync only if Parse then reports logged
    /// in and authenticated. The callback runs whatever the outcome.
    /// </summary>
    private IEnumerator DoFacebookLogInCo(System.Action callback, bool withPublish, params string[] additionalFacebookParams)
    {
	    IsBusy = true;
	
	    if (ParseStateManager.Instance.IsLoggedInToParse)
        {
		    while (SaveData.Instance.IsBusy)
            {
			    yield return null;
			}
			yield return StartCoroutine(ParseStateManager.Instance.LogOut());
		}

	    bool response = false;
		bool loginSuccess = false;
		FacebookManager.Instance.FacebookLogin((bool success) =>
		{
			loginSuccess = success;
			response = true;
        }, withPublish, additionalFacebookParams);

        while (!response)
        {
            yield return null;
        }

        if (loginSuccess)
        {
            yield return StartCoroutine(ParseStateManager.Instance.LogIn());
            if (ParseStateManager.Instance.IsLoggedInToParse && ParseStateManager.Instance.IsAuthenticated)
            {
                SaveData.Instance.SettingsModel.HasConnectedToFacebook = true;
                SaveData.Instance.SettingsModel.HasEverConnectedToFacebookOnThisDevice = true;
                SaveData.Instance.SaveModels(SaveData.SaveType.TwoWaySyncWithServer);   
            }
        }

        if (callback != null)
        {
            callback();
        }

        IsBusy = false;
    }

    private IEnumerator DoFacebookLogOutCo(System.Action callback)
    {
	    IsBusy = true;
	
	    // Stops SaveData's coroutines before logging out, so no save in progress carries on during
	    // the logout.
	    SaveData.Instance.StopAllCoroutines();
	
	    if (ParseStateManager.Instance.IsLoggedInToParse)
        {
		    yield return StartCoroutine(ParseStateManager.Instance.LogOut());
		}
		
		FacebookManager.Instance.FacebookLogout();
        // Only HasConnectedToFacebook is cleared, while HasEverConnectedToFacebookOnThisDevice
        // stays set; the change is saved locally only.
        SaveData.Instance.SettingsModel.HasConnectedToFacebook = false;
		SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
	
	    if (callback != null)
        {
		    callback();
        }
	
	    IsBusy = false;
	}
}
