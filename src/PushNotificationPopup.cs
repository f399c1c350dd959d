using UnityEngine;

using ZalviZo;

using Parse;

/// <summary>
/// Asks the player to allow notifications, logging both the prompt and the answer to analytics.
/// </summary>
public class PushNotificationPopup : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_acceptButton = null;

    [SerializeField]
    private tk2dUIItem m_declineButton = null;

    [SerializeField]
    private tk2dTextMesh m_bodyTextMesh = null;

    private static string s_dialogPlayerPrefsKey = "NativeDialogWasShown";

    /// <summary>
    /// Must be called with a text key to fill in the body text.
    /// </summary>
    public void Setup(string namedTextKey)
    {
        m_bodyTextMesh.text = LanguageProvider.Instance.GetNamedTextImmediate(namedTextKey);
    }

    void Start()
    {
        m_acceptButton.OnClick += HandleAccept;
        m_declineButton.OnClick += HandleDecline;

        AmplitudeAnalytics.Instance.ShowAskForNotificationPermissionPrompt();
    }

    void HandleAccept()
    {
        SetHasEnabledNotifications();

        AmplitudeAnalytics.Instance.RespondToAskForNotificationPermissions(true);

        UIPopupManager.Instance.DismissCurrentPopup();
    }

    void HandleDecline()
    {
        AmplitudeAnalytics.Instance.RespondToAskForNotificationPermissions(false);
        UIPopupManager.Instance.DismissCurrentPopup();
    }

    void OnDestroy()
    {
        m_acceptButton.OnClick -= HandleAccept;
        m_declineButton.OnClick -= HandleDecline;
    }

    /// <summary>
    /// Always returns true; the flag written by SetHasEnabledNotifications is never read here.
    /// </summary>
    public static bool GetHasEnabledNotifications()
    {
        bool result = true;

        return result;
    }

    /// <summary>
    /// Sets the key to 1 and saves right away so the choice persists even if the app closes.
    /// </summary>
    private static void SetHasEnabledNotifications()
    {
        PlayerPrefsWrapper.SetInt(s_dialogPlayerPrefsKey, 1);
        PlayerPrefsWrapper.Save();
    }
}
