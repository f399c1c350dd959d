/*
 * Each frame, polls the shared FacebookManager to put the login status into one of three states.
 * Only when that state differs from the previous frame's, or on the first frame, it activates the
 * matching GameObject and deactivates the other two. Unassigned fields are skipped, so any of the
 * three objects may be left empty in the inspector.
 */
using ZalviZo;
using UnityEngine;

public class FacebookStateSelection : MonoBehaviour
{
    private enum LogInState
    {
        LoggedIn,
        LoggingIn,
        LoggedOut
    }

    [SerializeField]
    private GameObject m_showIfLoggedIn;
    [SerializeField]
    private GameObject m_showIfLoggedOut;
    [SerializeField]
    private GameObject m_showIfLoggingIn;

    private LogInState m_currentLogInState;
    /// <summary>
    /// Null until the first Update, so the first frame always applies visibility whatever state the
    /// objects start in.
    /// </summary>
    private LogInState? m_previousLogInState;

    private void Update()
    {
        // Logged-in is tested before logging-in, so if both report true the logged-in object is
        // the one shown.
        if (FacebookManager.Instance.IsLoggedInToFacebook())
        {
            m_currentLogInState = LogInState.LoggedIn;
        }
        else if (FacebookManager.Instance.IsLoggingIn())
        {
            m_currentLogInState = LogInState.LoggingIn;
        }
        else
        {
            m_currentLogInState = LogInState.LoggedOut;
        }

        // Toggles only on a state change, so objects switched on or off elsewhere are not reset
        // every frame.
        if (m_previousLogInState == null || m_currentLogInState != m_previousLogInState.GetValueOrDefault())
        {
            switch (m_currentLogInState)
            {
                // Each case deactivates the other two before activating its own. If one GameObject
                // is assigned to two fields, the last SetActive wins: the same object in
                // m_showIfLoggedIn and m_showIfLoggingIn ends up active in the LoggedIn case.
                case LogInState.LoggedIn:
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
                    break;

                case LogInState.LoggingIn:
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
                    break;

                case LogInState.LoggedOut:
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
                    break;
            }
        }

        // Stored after the switch so the next frame compares against the state just applied.
        m_previousLogInState = m_currentLogInState;
    }
}
