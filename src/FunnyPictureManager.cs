/*
 * Decides whether the downloadable "FunnyPicture" postcard should be offered. Refresh looks up the
 * asset and sets availability once save data is initialised, the asset has bytes and the cooldown
 * has passed. Once true, availability stays true until SetHasSeenCurrentPostcard stores a new
 * regen date and clears it. Refresh runs on start and on return to the map (both skipped on
 * Amazon), on the share-postcard event, and on every availability query.
 */
using System;
using UnityEngine;
using ZalviZo;

public class FunnyPictureManager : Singleton<FunnyPictureManager>
{
	private DownloadableAsset m_funnyPictureAsset;
	private bool m_isPostcardAvailable;

	private void Start()
	{
		if (BuildConfig.Instance.GetAndroidAppStore() != BuildConfig.AndroidAppStore.Amazon)
		{
			Refresh();
		}

		GameFlowCoordinator.Instance.OnShowAreaMapAfterLevel += HandleReturnToMapScreen;
		GameEvents.Instance.OnGameEvent += HandleGameEvent; 
	}

	private void HandleGameEvent(GameEventType gameEvent)
	{
		if(gameEvent == GameEventType.OnSharePostcard)
		{
			Refresh();
		}
	}

	private void HandleReturnToMapScreen ()
	{
		if (BuildConfig.Instance.GetAndroidAppStore() != BuildConfig.AndroidAppStore.Amazon)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Fetches the pic (if is not fetched already). Determine if is available for display.
	/// </summary>
	private void Refresh()
	{
		if (!m_isPostcardAvailable) // don't back-track to false.
		{
			if (m_funnyPictureAsset == null)
			{
				m_funnyPictureAsset = AssetVersionCatalogue.Instance.GetAssetFromName("FunnyPicture");
				// An asset with null bytes is dropped so a later Refresh looks it up again.
				if (m_funnyPictureAsset != null && m_funnyPictureAsset.GetBytes() == null)
				{
					m_funnyPictureAsset = null;
				}
			}

			if (SaveData.Instance.Initialised && m_funnyPictureAsset != null && !GetHasSeenCurrentPostcard())
			{
				m_isPostcardAvailable = true;
			}
		}		
	}

	/// <summary>
	/// Determine if the pic is available for display.
	/// </summary>
	public bool GetIsPostcardAvailable()
	{
		// Is also refreshed some time after the (various) screen(s) are entered.
		Refresh();
		
		DebugLog.Log("[FunnyPictureManager] GetIsPostcardAvailable() == " + m_isPostcardAvailable);
		return m_isPostcardAvailable;
	}

	public bool GetHasSeenCurrentPostcard()
	{
		// Returns true on Amazon builds and while the stored regen date is still in the future.
		// With no stored date it returns false, so a never-seen postcard counts as available. The
		// Amazon case keeps Refresh from ever setting availability.
		bool isMissingPostcard = true;

		if (BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon)
		{
			isMissingPostcard = true;
		}
		else if (SaveData.Instance.ProgressModel.PostcardRegenDate != null)
		{
			isMissingPostcard = SaveData.Instance.ProgressModel.PostcardRegenDate.Value.CompareTo(DateTime.UtcNow) > 0;
		}
		else
		{
			isMissingPostcard = false;
		}

		DebugLog.Log("[FunnyPictureManager] GetHasSeenCurrentPostcard == " + isMissingPostcard);
		return isMissingPostcard;
	}

	public void SetHasSeenCurrentPostcard()
	{
		// For example, a cooldown of 24 set at noon UTC keeps GetHasSeenCurrentPostcard true until
		// noon the next day.
		SaveData.Instance.ProgressModel.PostcardRegenDate = DateTime.UtcNow.AddHours(Configuration.Current.MiscData.FunnyPicturePostcardPopupCooldown); 
		
		SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
		m_isPostcardAvailable = false;
	}

	private void OnDestroy ()
	{
		if (GameFlowCoordinator.Instance != null)
		{
			GameFlowCoordinator.Instance.OnShowAreaMapAfterLevel -= HandleReturnToMapScreen;
		}
	}
}
