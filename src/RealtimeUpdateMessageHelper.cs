/*
 * Fills a realtime-update message from the data FacebookRealtimeUpdateMessageHandler tracks for
 * its MessageData. It shows the claim, failed or pending hierarchy by status and fills each
 * description with a gem-pack string. SetIAPProvider must be called before a button is tapped,
 * since accepting completes the asynchronous transaction through that provider, marks the message
 * busy and dismisses the popup.
 */
using Parse;
using UnityEngine;
using ZalviZo;

public class RealtimeUpdateMessageHelper : MonoBehaviour
{
    [SerializeField]
    private Message m_message;
    [SerializeField, NamedText]
    private string m_pendingTextBody;
    [SerializeField, NamedText]
    private string m_completeTextBody;
    [SerializeField, NamedText]
    private string m_failureTextBody;
    [SerializeField, NamedText]
    private string m_gemPackFormatString;

    [SerializeField]
    private GameObject m_claimHierarchy;
    [SerializeField]
    private GameObject m_failedHierarchy;
    [SerializeField]
    private GameObject m_pendingHierarchy;

    [SerializeField]
    private tk2dUIItem m_dismissButton;
    [SerializeField]
    private tk2dUIItem m_acceptButton;
    [SerializeField]
    private tk2dTextMesh m_pendingDescriptionTextMesh;
    [SerializeField]
    private tk2dTextMesh m_claimDescriptionTextMesh;
    [SerializeField]
    private tk2dTextMesh m_failureDescriptionTextMesh;
    
    private RealtimeUpdateData m_data;
    private IAPOfferProvider_Facebook m_iapProvider;

    public void SetIAPProvider(IAPOfferProvider_Facebook fbOfferProvider)
    {
        m_iapProvider = fbOfferProvider;
    }

    private void Start()
    {
        // The message's own MessageData is the lookup key; the handler returns null for data it
        // doesn't track.
        m_data = FacebookRealtimeUpdateMessageHandler.Instance.GetUpdateDataForMessage(m_message.Data);
        // One hierarchy is active for each of COMPLETED, FAILED and PENDING; any other status
        // leaves all three hidden.
        m_claimHierarchy.SetActive(m_data.Status == RealtimeUpdateStatus.COMPLETED);
        m_failedHierarchy.SetActive(m_data.Status == RealtimeUpdateStatus.FAILED);
        m_pendingHierarchy.SetActive(m_data.Status == RealtimeUpdateStatus.PENDING);
        
        // Both buttons are wired to the same accept action, and only when the message isn't
        // already busy, so an accepted transaction isn't offered again.
        if(!m_message.Data.MessageBusy)
        {
            m_dismissButton.OnClick += AcceptAndDismissGemPack;
            m_acceptButton.OnClick += AcceptAndDismissGemPack;
        }
        m_pendingDescriptionTextMesh.text = string.Format( LanguageProvider.Instance.GetNamedTextImmediate(m_pendingTextBody), GetGemPackString() );
        m_claimDescriptionTextMesh.text = string.Format( LanguageProvider.Instance.GetNamedTextImmediate(m_completeTextBody), GetGemPackString() );
        m_failureDescriptionTextMesh.text = string.Format( LanguageProvider.Instance.GetNamedTextImmediate(m_failureTextBody), GetGemPackString() );
    }

    private string GetGemPackString() {
        // The offer for GemPackID is cast to PotionPopOfferType. The currency amount fills {0} of
        // the format and the price string fills {1}.
        var gemPack = (PotionPopOfferType)IAPOffers.Instance.OfferForProductID(m_data.GemPackID);

        return string.Format( LanguageProvider.Instance.GetNamedTextImmediate(m_gemPackFormatString), gemPack.CurrencyAmountConclusion.GetValue(), gemPack.GetPriceString() );
    }

    private void AcceptAndDismissGemPack()
    {
        // Busy is set first, which stops Start from wiring the buttons if the message is shown
        // again.
        m_message.Data.MessageBusy = true;
        m_iapProvider.CompleteAsyncTransaction(m_data);
        UIPopupManager.Instance.DismissCurrentPopup();
    }
}
