/*
 * Offers a funny-picture postcard as an in-game message once its asset has downloaded and its
 * cooldown has passed. Refresh polls every m_secondsToRefresh seconds and registers a single
 * MessageData when save data is ready, and the loop ends once that message exists. Consuming the
 * message queues the postcard popup. SetHasSeenCurrentPostcard stores the next allowed time,
 * saves, consumes the message and clears the reference. Amazon builds never start polling and
 * always count as seen.
 */
using System.Collections;

using UnityEngine;

using ZalviZo;

using WingroveAudio;

public class PostcardMessageHandler : Singleton<PostcardMessageHandler>
{
	[SerializeField]
	private GameObject m_postcardMessagePrefab = null;

	[SerializeField]
	private GameObject m_postcardPopup = null;

	private DownloadableAsset m_funnyPictureAsset = null;
	private MessageData m_postcardMessageData = null;

    [SerializeField]
    private float m_secondsToRefresh = 60f;

	private void Start()
	{
        if (BuildConfig.Instance.GetAndroidAppStore() != BuildConfig.AndroidAppStore.Amazon)
        {
            StartCoroutine(Refresh());
        }
	}

	private IEnumerator Refresh()
	{
        while(m_postcardMessageData == null)
		{
			if(m_funnyPictureAsset == null)
			{
				m_funnyPictureAsset = AssetVersionCatalogue.Instance.GetAssetFromName("FunnyPicture");
				// An asset whose bytes are not yet available is dropped, so the lookup repeats on
				// a later pass.
				if(m_funnyPictureAsset != null && m_funnyPictureAsset.GetBytes() == null)
				{
					m_funnyPictureAsset = null;
				}
			}

            if (m_postcardMessageData == null && SaveData.Instance.Initialised && m_funnyPictureAsset != null && !HasSeenCurrentPostcard())
            {
                m_postcardMessageData = new MessageData();
                m_postcardMessageData.MessagePrefab = m_postcardMessagePrefab;
                m_postcardMessageData.OnMessageConsume = OpenPostcardPopup;
                MessageManager.Instance.RegisterMessage(m_postcardMessageData);
            }

            yield return new WaitForSeconds(m_secondsToRefresh);
        }
	}

	private IEnumerator OpenPostcardPopup(MessageData data)
	{
		// Only the currently registered postcard message opens the popup. Any other data does
		// nothing.
		if(m_postcardMessageData == data)
		{
			// The popup is queued at the front before the current popup is dismissed.
			UIPopupManager.Instance.AddPopupToFrontOfQueue(m_postcardPopup);
			UIPopupManager.Instance.DismissCurrentPopup();

			yield return null;
		}
	}

	public bool HasSeenCurrentPostcard()
    {
        if (BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon)
        {
            return true;
        }

        if (SaveData.Instance.ProgressModel.PostcardRegenDate != null)
        {
            // The postcard counts as seen while the stored regen time is still in the future. For
            // example, a time two hours ahead returns true for two hours.
            return SaveData.Instance.ProgressModel.PostcardRegenDate.Value.CompareTo(System.DateTime.UtcNow) > 0;        
        }

		return false;
	}

	public void SetHasSeenCurrentPostcard()
	{
        // The cooldown is in hours from configuration. For example, 24 means no new postcard for a
        // day from now.
        SaveData.Instance.ProgressModel.PostcardRegenDate = System.DateTime.UtcNow.AddHours(Configuration.Current.MiscData.FunnyPicturePostcardPopupCooldown);
        SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
        MessageManager.Instance.ConsumeMessage(m_postcardMessageData);
	    m_postcardMessageData = null;
    }
}
