/*
 * Each frame, shows exactly one of three optional objects according to login state: a login in
 * progress takes priority over a completed one, and logged out is the fallback. Unassigned objects
 * are skipped, so any of the three may be left empty.
 */
using UnityEngine;
using ZalviZo;

public class LogInStateHierarchySelector : MonoBehaviour
{
    [SerializeField]
    private GameObject m_showIfLoggedIn;

    [SerializeField]
    private GameObject m_showIfLoggedOut;

    [SerializeField]
    private GameObject m_showIfLoggingIn;

    private void Update()
    {
        //This will never count being logged into facebook, only being logged into this app.

        if (UserManager.Instance.IsBusy)
        {
            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(false);
            }

            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(true);
            }
        }
        else if (ParseStateManager.Instance.IsLoggedInToParse)
        {
            // This branch is only reached when no login is in progress, so a busy user manager
            // shows the logging-in object even if the user is already logged in to Parse.
            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(false);
            }

            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(true);
            }
        }
        else
        {
            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(false);
            }

            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(true);
            }
        }
    }
}
