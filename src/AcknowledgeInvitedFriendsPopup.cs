using ZalviZo;
using UnityEngine;

/// <summary>
/// Thanks the player after friends were invited. The popup's own buttons close it.
/// </summary>
public class AcknowledgeInvitedFriendsPopup : MonoBehaviour
{
    [SerializeField]
    private tk2dTextMesh m_titleTextMesh;

    [SerializeField]
    private tk2dTextMesh m_bodyTextMesh;

    /// <summary>
    /// Takes named-text keys and shows their text in the player's language.
    /// </summary>
    public void SetUp(string titleNamedText, string bodyNamedText)
    {
        m_titleTextMesh.text = LanguageProvider.Instance.GetNamedTextImmediate(titleNamedText);
        m_bodyTextMesh.text = LanguageProvider.Instance.GetNamedTextImmediate(bodyNamedText);
    }
}
