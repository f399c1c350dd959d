/*
 * On click, reports a remind-me-later response to AskForReview with the key
 * "ASK_FOR_REVIEW_MESSAGE". The handler is detached on destroy.
 */
using UnityEngine;

public class RateGameDismissMessageHelper : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;

    [SerializeField]
    private Message m_message;

    private void Start()
    {
        m_uiItem.OnClick += DismissMessage ;
    }

    private void OnDestroy()
    {
        m_uiItem.OnClick -= DismissMessage;
    }

    private void DismissMessage()
    {
        ZalviZo.Singleton<AskForReview>.Instance.HandleUserResponse(AskForReviewResponse.RemindMeLater, "ASK_FOR_REVIEW_MESSAGE");
    }
}
