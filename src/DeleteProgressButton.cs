/*
 * Asks the player, with localized text, to confirm deleting progress, and on confirmation deletes
 * the local save data.
 */
using UnityEngine;
using ZalviZo;

public class DeleteProgressButton : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;

    void Start()
    {
        m_uiItem.OnClick += HandleClick;
    }

    private void HandleClick()
    {
        string title = LanguageProvider.Instance.GetNamedTextImmediate("delete_progress_title");
        string body = LanguageProvider.Instance.GetNamedTextImmediate("delete_progress_body");
        string confirmString = LanguageProvider.Instance.GetNamedTextImmediate("delete_progress_confirm_button");
        string cancelString = LanguageProvider.Instance.GetNamedTextImmediate("delete_progress_cancel_button");
        // ShowSettings and Confirm are the popup's two actions; the popup currently shown is
        // dismissed right after this request.
        CommonUtils.Instance.ShowGenericPopup(title, body, GameFlowCoordinator.Instance.ShowSettings, Confirm, cancelString, confirmString);

        UIPopupManager.Instance.DismissCurrentPopup();
    }

    private void Confirm()
    {
        SaveData.Instance.DeleteLocalData(null);
    }

    void OnDestroy()
    {
        m_uiItem.OnClick -= HandleClick;
    }
}
