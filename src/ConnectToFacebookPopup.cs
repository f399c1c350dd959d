using UnityEngine;
using ZalviZo;

/// <summary>
/// Popup asking the player to connect to Facebook before a feature that needs a signed-in player.
/// The connect button is a FacebookLoginButton on the same prefab; this sets the reason shown.
/// </summary>
public class ConnectToFacebookPopup : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_messageTextMesh = null;

    public void Setup(string namedTextKey)
    {
        m_messageTextMesh.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(namedTextKey);
    }
}
