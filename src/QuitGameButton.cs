/*
 * Shows a localised confirmation popup when the attached UI item is clicked, and quits the
 * application if the player confirms.
 */
using ZalviZo;
using UnityEngine;

public class QuitGameButton : MonoBehaviour
{
    [SerializeField]
	private tk2dUIItem m_uiItem = null;
    [SerializeField][NamedText]
	private string m_titleNamedTextKey = null;
    [SerializeField][NamedText]
	private string m_bodyNamedTextKey = null;
    [SerializeField][NamedText]
	private string m_confirmButtonNamedTextKey = null;
    [SerializeField][NamedText]
	private string m_cancelButtonNamedTextKey = null;

    private void Start()
    {
        // Subscribed in Start, so the referenced UI item must be assigned before this object
        // starts.
        m_uiItem.OnClick += ShowQuitGamePopup;
    }

    void ShowQuitGamePopup()
    {
		// The texts are looked up on each click, so they follow the language that is current at
		// that moment.
		string title = LanguageProvider.Instance.GetNamedTextImmediate(m_titleNamedTextKey);
		string body = LanguageProvider.Instance.GetNamedTextImmediate(m_bodyNamedTextKey);
		string confirmButton = LanguageProvider.Instance.GetNamedTextImmediate(m_confirmButtonNamedTextKey);
		string cancelButton = LanguageProvider.Instance.GetNamedTextImmediate(m_cancelButtonNamedTextKey);
        CommonUtils.Instance.ShowGenericPopup(title, body, delegate 
        {
            Application.Quit();
        }, null, confirmButton, cancelButton);
    }
}
