/*
 * Shows a popup for gem potions sent from the paired watch app. Two seconds after start, and
 * whenever the app resumes, it asks WatchKitUnityManager for the stored GEMS_RECEIVED value,
 * passing this object's name and TryReceiveGems as the method that receives the value as a string.
 * A positive count waits until prompts are allowed and then queues the popup, which resets the
 * stored value to "0" when it starts.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class CheckForWatchBrew : MonoBehaviour
{
    [SerializeField]
    private GameObject m_brewReceivedPopup;
    private int m_numPotionsReceived;
    private MessageData m_messageData;
    private Coroutine m_receiveCoroutine;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(2);
        WatchKitUnityManager.TryGetValue(WatchKitString.GEMS_RECEIVED.ToString(), gameObject.name, "TryReceiveGems");
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            WatchKitUnityManager.TryGetValue(WatchKitString.GEMS_RECEIVED.ToString(), gameObject.name, "TryReceiveGems");
        }
    }

    void TryReceiveGems(string numGemsString)
    {
        // A new value stops any coroutine that is still waiting, so only the latest count is
        // shown.
        if (m_receiveCoroutine != null)
        {
            StopCoroutine(m_receiveCoroutine);
        }
        m_receiveCoroutine = StartCoroutine(TryReceiveGemsCoroutine(numGemsString));
    }

    IEnumerator TryReceiveGemsCoroutine(string numGemsString)
    {
        int numGemPotionsReceived = 0;
        // Empty, non-numeric, zero or negative values show nothing.
        if (!string.IsNullOrEmpty(numGemsString) && int.TryParse(numGemsString, out numGemPotionsReceived) && numGemPotionsReceived > 0)
        {
            while (!GetCanShowPrompts())
            {
                yield return null;
            }
            m_numPotionsReceived = numGemPotionsReceived;
            DisplayPopup();
        }
    }

    void DisplayPopup()
    {
        UIPopupData data = new UIPopupData();
        data.PopupStartCallback = (UIPopUp popup) =>
        {
            popup.GetComponent<ReceivedWatchBrewPopup>().Setup(m_numPotionsReceived);
            WatchKitUnityManager.SetValue(WatchKitString.GEMS_RECEIVED.ToString(), "0");
            m_numPotionsReceived = 0;
        };
        UIPopupManager.Instance.AddPopupToFrontOfQueue(m_brewReceivedPopup, data);
    }

    /// <summary>
    /// Prompts wait for initialised save data and configuration, an existing purchase controller
    /// with no purchase in progress, and an area map, if present, that is not playing a sequence.
    /// </summary>
    bool GetCanShowPrompts()
    {
        bool canShowPrompt = true;
        // wait for save data to be initialized
        if (!SaveData.Instance.Initialised || !Configuration.Instance.Initialised) { canShowPrompt = false; }

        // wait for purchase sequence to not be in progress
        if(PurchaseSequenceController.Instance == null || PurchaseSequenceController.Instance.IsPurchaseInProgress) { canShowPrompt = false; }
        
        AreaMap map = FindObjectOfType<AreaMap>();
        if (map != null)
        {
            if (map.IsShowingSequence) { canShowPrompt = false; }
        }

        return canShowPrompt;
    }

}
