/*
 * Keeps the dismissed message ids inside the player's saved progress, so any message once added is
 * reported as contained from then on. Adding a new id also saves the progress and syncs it up to
 * the server. On start it runs a message refresh, then subscribes to run another whenever remote
 * save data replaces local data or a new session begins. Each refresh waits until the save data is
 * initialised and idle.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using ZalviZo;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusModelMessageList : ParseMessageList
{
    public PlayerStatusModelMessageList()
    {
    }

    public override bool AddMessageToList(ParseMessage pm)
    {
        // The list is created on demand, so progress saved without any dismissed messages still
        // accepts new ids.
        if (ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DismissedMessages == null)
        {
            ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DismissedMessages = new List<object>();
        }

        // Duplicates are skipped, so an id is stored and saved only once. The method returns true
        // either way.
        if (!ContainsMessage(pm))
        {
            ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DismissedMessages.Add(pm.ObjectId);
            ZalviZo.Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);
        }
        return true;
    }

    public override bool ContainsMessage(ParseMessage pm)
    {
        // Ids are stored as objects and compared after a cast to string. A null list means nothing
        // has been dismissed.
        return ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DismissedMessages != null &&
               ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DismissedMessages.Find(id => (string) id == pm.ObjectId) != null;
    }

    private IEnumerator Start ()
    {
		// Pull message refresh
        yield return StartCoroutine (DoMessageRefresh ());
		// Message refresh on new player download
        ZalviZo.Singleton<SaveData>.Instance.OnLocalSaveDataOverwrittenWithRemoteData += () =>
        {
            StartCoroutine(DoMessageRefresh());    
        };
		// Message refresh on new session
        ZalviZo.Singleton<NewSessionDetector>.Instance.OnNewSessionStart += () =>
        {
            StartCoroutine(DoMessageRefresh());
        };
    }

    /// <summary>
	/// Waits for SaveData object to be ready for reading
	/// </summary>
    private IEnumerator DoMessageRefresh()
    {
        // Polls every 0.2 seconds until the save data is initialised and not busy, so the refresh
        // never reads dismissed ids mid-load or mid-save.
        while (!ZalviZo.Singleton<SaveData>.Instance.Initialised || ZalviZo.Singleton<SaveData>.Instance.IsBusy)
        {
            yield return new WaitForSeconds(0.2f);
        }
        StartCoroutine(Singleton<ParseMessageManager>.Instance.RefreshMessages());
    }
}
