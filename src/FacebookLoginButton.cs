/*
 * Wires a login and a logout button to the user manager's Facebook log-in and log-out, recording
 * an analytics click first, and then closes the current popup by the serialized dismiss method.
 * When waiting is chosen, a coroutine turns off all input layers until the user manager stops
 * being busy, then dismisses the popup and turns input back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

/// <summary>
/// Script for the login and logout buttons.
/// I have just put code in here to prevent changing the prefabs (too much)
/// </summary>
public class FacebookLoginButton : MonoBehaviour
{
	/// <summary>
	/// Chosen per instance in the inspector; DontDismiss leaves the popup open, because
	/// DoDismissMethod matches neither of the other cases.
	/// </summary>
	public enum DismissMethod
	{
		DontDismiss,
		DismissImmediately,
		DismissAfterDone
	}

	[SerializeField]
	private DismissMethod m_dismissMethod;

	[SerializeField]
	private tk2dUIItem m_loginButton;

	[SerializeField]
	private tk2dUIItem m_logoutButton;

	private bool m_isLockingUI = false;

	public void Login()
	{
		Singleton<AmplitudeAnalytics>.Instance.HandleClickedFacebookConnect();
		
		Singleton<UserManager>.Instance.DoFacebookLogIn();

		DoDismissMethod();

	}

	public void Logout()
	{
		Singleton<AmplitudeAnalytics>.Instance.HandleClickedFacebookDisconnect();

		Singleton<UserManager>.Instance.DoFacebookLogOut();

		DoDismissMethod();
	}

	void Start()
	{
		// Either button may be left unassigned, so a prefab can carry just one of them.
		if (m_loginButton != null)
		{
			m_loginButton.OnClick += Login;
		}

		if (m_logoutButton != null)
		{
			m_logoutButton.OnClick += Logout;
		}
	}

	private void DoDismissMethod()
	{
		if (m_dismissMethod == DismissMethod.DismissAfterDone)
		{
			StartCoroutine(DismissAfterDone());
		}
		else if (m_dismissMethod == DismissMethod.DismissImmediately)
		{
			Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		}
	}

	private IEnumerator DismissAfterDone()
	{
		// Lock the UI whilst this stuff happens.
		Singleton<InputLayerInterface>.Instance.DisableAllLayers();

		while (Singleton<UserManager>.Instance.IsBusy)
		{
			yield return null;
		}

		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();

		Singleton<InputLayerInterface>.Instance.EnableAllLayers();
	}
}
