/*
 * Keeps six player data models in memory, loads each from a JSON file in persistent storage at
 * start-up, creates defaults for any that are missing or unreadable, and writes them back to disk.
 * It also syncs four of them (status, progress, boosts, tutorial) with the signed-in Parse user
 * through SaveDataSynchroniser. SaveData owns the model properties. The synchroniser reads them
 * directly and replaces or re-identifies them through UpdateModels. A remote sync runs as a
 * coroutine guarded by IsBusy: it checks the kill switch, reachability and login, picks remote or
 * local data (asking the player when neither side wins), uploads the four models, then saves the
 * user.
 */
using Newtonsoft.Json;
using Parse;
using ZalviZo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Text;
using UnityEngine;

public class SaveData : Singleton<SaveData>
{
    /// <summary>
    /// The mode decides when files are written. LocalOnly and SyncUpToServer write to disk before
    /// any server work. TwoWaySyncWithServer and SyncDownOnly write to disk only after the sync,
    /// because the sync may have replaced the models.
    /// </summary>
    public enum SaveType {
        LocalOnly,          //No Connection to server
        SyncUpToServer,     //Upload data to server
        TwoWaySyncWithServer,//Choose best save and sync
        SyncDownOnly
    }

    /// <summary>
    /// Raised last in DoDeleteLocalData, after the default models have been rebuilt and the
    /// completion callback has run.
    /// </summary>
    public event Action OnSaveDataReset;
    /// <summary>
    /// Raised only from UpdateModels, and only when the remote models were chosen over the local
    /// ones.
    /// </summary>
    public event Action OnLocalSaveDataOverwrittenWithRemoteData;

    /// <summary>
    /// Popup prefab passed to the synchroniser, which displays it when neither the local nor the
    /// remote save is better in both status and progress.
    /// </summary>
    [SerializeField]
    GameObject m_choicePopup;

    /// <summary>
    /// Set in Start once every model is loaded or defaulted; until then, new-session notifications
    /// are ignored.
    /// </summary>
    public bool Initialised { get; private set; }
    /// <summary>
    /// True while SaveModelsRemotely waits on the synchroniser; a remote save requested meanwhile
    /// is dropped without calling its success callback.
    /// </summary>
    public bool IsBusy { get; private set; }

    // Caches of the models used for saving and storing data
    public PlayerBoostModel BoostModel { get; private set; }
    public PlayerStatusModel StatusModel { get; private set; }
    public PlayerProgressModel ProgressModel { get; private set; }
    public PlayerSettingsModel SettingsModel { get; private set; }
    public PlayerAchievementsModel AchievementsModel { get; private set; }
    public PlayerTutorialProgressModel TutorialProgressModel { get; private set; }

    /// <summary>
    /// Created once in Start, with a back reference to this object so it can read and replace the
    /// models.
    /// </summary>
    private SaveDataSynchroniser m_synchroniser;

    /// <summary>
    /// Applies a finished server read. Keys "status", "progress", "boosts" and "tutorial" hold
    /// server models. With useRemoteModels true the local caches are replaced; with false local
    /// data is kept but takes the server ObjectIds, so the next upload updates the same server
    /// rows. The logging below reads the local and remote status, progress and boost models, and
    /// callers in this file pass only dictionaries holding all four keys.
    /// </summary>
    public void UpdateModels(Dictionary<string, object> remoteModels, bool useRemoteModels)
    {
        PlayerStatusModel remoteStatus = null;
        PlayerProgressModel remoteProgress = null;
        PlayerBoostModel remoteBoosts = null;
        PlayerTutorialProgressModel remoteTutorial = null;

        if (remoteModels.ContainsKey("status"))
        {
            remoteStatus = (PlayerStatusModel)remoteModels["status"];
        }
        if (remoteModels.ContainsKey("progress"))
        {
            remoteProgress = (PlayerProgressModel)remoteModels["progress"];
        }
        if (remoteModels.ContainsKey("boosts"))
        {
            remoteBoosts = (PlayerBoostModel)remoteModels["boosts"];
        }
        if (remoteModels.ContainsKey("tutorial"))
        {
            remoteTutorial = (PlayerTutorialProgressModel)remoteModels["tutorial"];
			// These three tutorial flags always keep their local values, whichever side wins; for
			// example a local true and remote false ends as true on both.
			remoteTutorial.HasShownDailyChallengeTutorial = TutorialProgressModel.HasShownDailyChallengeTutorial;
			remoteTutorial.HasShownMultiplayerMoveTutorial = TutorialProgressModel.HasShownMultiplayerMoveTutorial;
			remoteTutorial.HasShownTeamplayTutorial = TutorialProgressModel.HasShownTeamplayTutorial;
        }
        
        // The merge runs before the choice below, so with the setting on, both boost models hold
        // the union of purchased upgrades whichever one survives.
        if (SettingsModel != null && SettingsModel.PreservePermanentUpgradesOnSync && remoteBoosts != null && BoostModel != null)
        {
            MergePurchasedUpgrades(remoteBoosts, BoostModel);
        }

        StringBuilder debugBuilder = new StringBuilder();
        debugBuilder.AppendLine("[SaveData] Update Models with " + (useRemoteModels ? "Remote" : "Local") + " versions");
        debugBuilder.AppendLine ("Local Models:");
        debugBuilder.AppendLine(StatusModel.UpdatedAt.ToString());
        debugBuilder.AppendLine(StatusModel.ToString());
        debugBuilder.AppendLine(ProgressModel.ToString());
        debugBuilder.AppendLine(BoostModel.ToString());
        debugBuilder.AppendLine ("Remote Models:");
        debugBuilder.AppendLine(remoteStatus.UpdatedAt.ToString());
        debugBuilder.AppendLine(remoteStatus.ToString());
        debugBuilder.AppendLine(remoteProgress.ToString());
        debugBuilder.AppendLine(remoteBoosts.ToString());
        DebugLog.Log (debugBuilder.ToString());

        if (useRemoteModels)
        {
            if (StatusModel != null && remoteStatus != null)
            {
                // Lives and their regeneration time stay local even when the rest of the remote
                // status replaces the local one.
                remoteStatus.Lives = StatusModel.Lives;
                remoteStatus.RegenFromTime = StatusModel.RegenFromTime;
                StatusModel = remoteStatus;
                // Server-sourced models get OnPostLoad(false), while models read from disk get
                // OnPostLoad(isLocalOnly: true).
                StatusModel.OnPostLoad(false);
            }
            if (ProgressModel != null && remoteProgress != null)
            {
                ProgressModel = remoteProgress;
                ProgressModel.OnPostLoad(false);
            }
            if (BoostModel != null && remoteBoosts != null)
            {
                BoostModel = remoteBoosts;
                BoostModel.OnPostLoad(false);
            }
            if (TutorialProgressModel != null && remoteTutorial != null)
            {
                TutorialProgressModel = remoteTutorial;
                TutorialProgressModel.OnPostLoad(false);
            }
        }
        else //StatusModel contains merged stuff which we want to keep. 
        {
            // Local data wins here; copying the ObjectId makes the upload in SaveUpdatedModels
            // overwrite the existing server record rather than add a new one.
            if (StatusModel != null && remoteStatus != null)
            {
                StatusModel.ObjectId = remoteStatus.ObjectId;
            }
            if (ProgressModel != null && remoteProgress != null)
            {
                ProgressModel.ObjectId = remoteProgress.ObjectId;
            }
            if (BoostModel != null && remoteBoosts != null)
            {
               BoostModel.ObjectId = remoteBoosts.ObjectId;
            }
            if (TutorialProgressModel != null && remoteTutorial != null)
            {
                TutorialProgressModel.ObjectId = remoteTutorial.ObjectId;
            }
        }

        // Runs after either branch, so the surviving progress model recomputes its local
        // properties.
        ProgressModel.UpdateLocalProperties();


        if (useRemoteModels && OnLocalSaveDataOverwrittenWithRemoteData != null)
        {
            OnLocalSaveDataOverwrittenWithRemoteData();
        }
    }

    /// <summary>
    /// Unions two JSON string lists of purchased upgrades: local entries first in their order, then
    /// remote entries not already present. Example: local ["a","b"] and remote ["b","c"] give
    /// ["a","b","c"]. Duplicates already inside the local list are kept, and a null or empty string
    /// on either side contributes nothing.
    /// </summary>
    private void MergePurchasedUpgrades(PlayerBoostModel remoteBoostModel, PlayerBoostModel localBoostModel)
    {
        List<string> purchasedUpgrades = new List<string>();
        if(!string.IsNullOrEmpty(localBoostModel.PermanentUpgradesPurchasedString))
        {
            List<string> localModelPurchase = JsonConvert.DeserializeObject<List<string>>(localBoostModel.PermanentUpgradesPurchasedString);
            if(localModelPurchase != null)
                purchasedUpgrades.AddRange(localModelPurchase);
        }
        if(!string.IsNullOrEmpty(remoteBoostModel.PermanentUpgradesPurchasedString))
        {
            List<string> remoteModelPurchase = JsonConvert.DeserializeObject<List<string>>(remoteBoostModel.PermanentUpgradesPurchasedString);
            if(remoteModelPurchase != null)
            {
                foreach(string upgrade in remoteModelPurchase)
                {
                    if(!purchasedUpgrades.Contains(upgrade))
                    {
                        purchasedUpgrades.Add(upgrade);
                    }
                }
            }
        }
        // Both models receive the same list instance and the same serialized string, so they agree
        // whichever one UpdateModels keeps.
        localBoostModel.PermanentUpgradesPurchased = remoteBoostModel.PermanentUpgradesPurchased = purchasedUpgrades;
        remoteBoostModel.PermanentUpgradesPurchasedString = localBoostModel.PermanentUpgradesPurchasedString = JsonConvert.SerializeObject(purchasedUpgrades);
    }

    /// <summary>
    /// Entry point for all saves. The default mode writes to disk and then uploads.
    /// overwriteRemoteData and successCallback are passed through unchanged to the synchroniser.
    /// </summary>
    public void SaveModels(SaveType saveType = SaveType.SyncUpToServer, bool overwriteRemoteData = false, Action<bool> successCallback = null)
    {
        DebugLog.LogWarning("[SaveData] Warning: Synchronising with Parse and Saving Models? " + saveType);

        // Writing first means the files are current even if the remote part is skipped because a
        // sync is already running.
        if (saveType == SaveType.SyncUpToServer || saveType == SaveType.LocalOnly)
        {
            SaveModelsLocally();
        }

        if (saveType != SaveType.LocalOnly)
        {
            StartCoroutine(SaveModelsRemotely(saveType, overwriteRemoteData, successCallback));
        }
    }

    /// <summary>
    /// Runs one synchroniser pass at a time. For the two modes that can pull server data, it
    /// rewrites the files afterwards so disk matches whatever UpdateModels left in memory.
    /// </summary>
    private IEnumerator SaveModelsRemotely(SaveType saveType, bool overwriteRemoteData, Action<bool> successCallback)
    {
        if (!IsBusy && saveType != SaveType.LocalOnly)
        {
            IsBusy = true;
            DebugLog.LogWarning("[SaveData] Saving models remotely with type " + saveType + "!");
            yield return StartCoroutine(m_synchroniser.TrySyncData(saveType, overwriteRemoteData, successCallback));
            if (saveType == SaveType.TwoWaySyncWithServer || saveType == SaveType.SyncDownOnly)
            {
                SaveModelsLocally();
            }
            IsBusy = false;
        }
    }

    /// <summary>
    /// Each non-null model is written to its own fixed file name; these names must match those used
    /// in TryLoadAllModelsFromLocalJson and DoDeleteLocalData.
    /// </summary>
    private void SaveModelsLocally()
    {
        DebugLog.LogWarning("[SaveData] Warning: Saving Models Locally.");

        if (ProgressModel != null)
        {
            SaveModelToJson(ProgressModel, "GameProgress.json");
        }
        if (StatusModel != null)
        {
            SaveModelToJson(StatusModel, "GameStatus.json");
        }
        if (BoostModel != null)
        {
            SaveModelToJson(BoostModel, "BoostStatus.json");
        }
        if (SettingsModel != null)
        {
            SaveModelToJson(SettingsModel, "GameSettings.json");
        }
        if (AchievementsModel != null)
        {
            // Achievements are written with type names embedded per object so derived types
            // round-trip; the load in TryLoadAllModelsFromLocalJson uses the same settings and
            // must stay in step.
            SaveModelToJson(AchievementsModel, "Achievements.json", new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple });
        }
        if (TutorialProgressModel != null)
        {
            SaveModelToJson(TutorialProgressModel, "TutorialProgress.json");
        }
    }

	/// <summary>
	/// Clears player prefs and frequency progress immediately; the file deletion and model rebuild
	/// continue in a coroutine, because rebuilding waits for Configuration.
	/// </summary>
	public void DeleteLocalData(Action onCompleteCallback = null)
    {
		PlayerPrefsWrapper.DeleteAll();
		PlayerPrefsWrapper.Save ();
        Singleton<FrequencyEvaluator>.Instance.DeleteProgress();
        StartCoroutine(DoDeleteLocalData(onCompleteCallback));
    }
    
	/// <summary>
	/// Achievements are reset while the model still exists. The listed files are then deleted if
	/// present and every cache is nulled, so InitialiseModelsIfMissing rebuilds all six from
	/// defaults and writes them back before anyone is notified.
	/// </summary>
	private IEnumerator DoDeleteLocalData(Action onCompleteCallback = null)
    {
        AchievementsModel.ResetAllAchievements();

        // The list also holds files this class never reads or writes; all are removed from
        // save-data storage the same way.
        string[] jsonFilesToClear =
        {
            "Achievements.json",
            "BoostStatus.json",
            "HighScores.json",
            "GameProgress.json",
            "GameStatus.json",
            "GameSettings.json",
            "TutorialProgress.json",
            "Parse.settings",
            "FuseConfigData.json.txt"
        };

        foreach (string fileName in jsonFilesToClear)
        {
            string filePath = DataPathResolver.persistentDataPath + "/" + fileName;

            if (FileSystem.Provider.Exists(filePath, FileSystem.FileType.SaveData))
                FileSystem.Provider.Delete(filePath, FileSystem.FileType.SaveData);
        }

        // Nulling is what makes InitialiseModelsIfMissing treat every model as missing; without it
        // the old in-memory data would be saved again.
        BoostModel = null;
        StatusModel = null;
        ProgressModel = null;
        SettingsModel = null;
        AchievementsModel = null;
        TutorialProgressModel = null;

        yield return StartCoroutine(InitialiseModelsIfMissing());

        if (onCompleteCallback != null)
        {
            onCompleteCallback();
        }

        if (OnSaveDataReset != null)
        {
            OnSaveDataReset();
        }
    }

    /// <summary>
    /// Start-up order matters. Files are loaded first, so defaults only fill gaps. Initialised is
    /// then set, one session is counted, and after the reachability check settles a two-way sync
    /// runs. Only after that does the class listen for later sessions.
    /// </summary>
    IEnumerator Start()
    {
        if (m_synchroniser == null)
        {
            m_synchroniser = new SaveDataSynchroniser(this, m_choicePopup);
        }

        TryLoadAllModelsFromLocalJson();

        yield return StartCoroutine(InitialiseModelsIfMissing());

        Initialised = true;
        // Safe to touch ProgressModel here because InitialiseModelsIfMissing has guaranteed it is
        // non-null.
        ProgressModel.NumberOfSessions++;

        // The sync below runs whatever the verdict; TrySyncData itself reports failure when the
        // network is not verified.
        while (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.PendingVerification)
        {
            yield return null;
        }

        SaveModels(SaveType.TwoWaySyncWithServer, false);
        // Subscribed only after the first sync starts, so a session event raised before this point
        // is not counted twice.
        Singleton<NewSessionDetector>.Instance.OnNewSessionStart += HandleOnNewSessionStart;
    }

    private void HandleOnNewSessionStart()
    {
        if (Initialised)
        {
            StartCoroutine(DoHandleOnSessionCoroutine());
        }
    }

    /// <summary>
    /// Counts the new session, then, unlike Start, starts a two-way sync only when the network
    /// check ends in NetVerified.
    /// </summary>
    private IEnumerator DoHandleOnSessionCoroutine()
    {
        ProgressModel.NumberOfSessions++;

        while (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.PendingVerification)
        {
            yield return null;
        }

        if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
        {
            SaveModels(SaveType.TwoWaySyncWithServer, false);
        }
    }

    /// <summary>
    /// Refreshes the model's local properties before serializing, stamps "lastSave" with the
    /// current UTC time, then replaces the whole file. One SaveModelsLocally call can stamp up to
    /// six times.
    /// </summary>
    private void SaveModelToJson(ISaveableModel modelToSave, string filename, JsonSerializerSettings serializerSettings = null)
    {
        string path = DataPathResolver.persistentDataPath + "/" + filename;
        modelToSave.UpdateLocalProperties();

        PlayerPrefsWrapper.SetString("lastSave", DateTime.UtcNow.ToLongTimeString());

        string jsonString = serializerSettings != null ? JsonConvert.SerializeObject(modelToSave, Formatting.Indented, serializerSettings) : JsonConvert.SerializeObject(modelToSave, Formatting.Indented);

        FileSystem.Provider.WriteAllText(path, FileSystem.FileType.SaveData, jsonString);
    }

    /// <summary>
    /// Only null caches are filled, so models already in memory are never reread from disk.
    /// </summary>
    private void TryLoadAllModelsFromLocalJson()
    {
        if (ProgressModel == null)
            ProgressModel = TryLoadFromLocalJson<PlayerProgressModel>("GameProgress.json");
        if (StatusModel == null)
            StatusModel = TryLoadFromLocalJson<PlayerStatusModel>("GameStatus.json");
        if (BoostModel == null)
            BoostModel = TryLoadFromLocalJson<PlayerBoostModel>("BoostStatus.json");
        if (SettingsModel == null)
            SettingsModel = TryLoadFromLocalJson<PlayerSettingsModel>("GameSettings.json");
        if (AchievementsModel == null)
            AchievementsModel = TryLoadFromLocalJson<PlayerAchievementsModel>("Achievements.json", new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple });
        if (TutorialProgressModel == null)
            TutorialProgressModel = TryLoadFromLocalJson<PlayerTutorialProgressModel>("TutorialProgress.json");
    }

    /// <summary>
    /// Returns default(T), which is null for these models, when the file is missing or unusable.
    /// Any exception, from parsing or from OnPostLoad, deletes the file, so the next
    /// InitialiseModelsIfMissing writes fresh defaults in its place.
    /// </summary>
    private T TryLoadFromLocalJson<T>(string fileName, JsonSerializerSettings serializerSettings = null) where T : ISaveableModel
    {
        string filePath = DataPathResolver.persistentDataPath + "/" + fileName;

        if (FileSystem.Provider.Exists(filePath, FileSystem.FileType.SaveData))
        {
            string json = FileSystem.Provider.ReadAllText(filePath, FileSystem.FileType.SaveData);

            try
            {
                T loadedModel = serializerSettings != null ? JsonConvert.DeserializeObject<T>(json, serializerSettings) : JsonConvert.DeserializeObject<T>(json);
                loadedModel.OnPostLoad(isLocalOnly: true);
                return loadedModel;
            }
            catch (Exception e)
            {
                DebugLog.LogError(e);
                DebugLog.LogError("[SaveData] Error in file, deleting... " + filePath);
                FileSystem.Provider.Delete(filePath, FileSystem.FileType.SaveData);
                return default(T);
            }
        }
        else
        {
            DebugLog.Log("[SaveData] File not found... " + filePath);
            return default(T);
        }
    }

    /// <summary>
    /// Waits for Configuration to finish initialising before any SetDefaultStartingData call, then
    /// creates each missing model. The files are written only if at least one default was created.
    /// </summary>
    private IEnumerator InitialiseModelsIfMissing()
    {
        if (!Singleton<Configuration>.Instance.Initialised)
        {
            while (!Singleton<Configuration>.Instance.Initialised)
            {
                yield return null;
            }
        }
        bool shouldSave = false;

        if (ProgressModel == null)
        {
            shouldSave = true;
            ProgressModel = new PlayerProgressModel();
            ProgressModel.SetDefaultStartingData();
        }

        if (StatusModel == null)
        {
            shouldSave = true;
            StatusModel = new PlayerStatusModel();
            StatusModel.SetDefaultStartingData();
        }

        if (BoostModel == null)
        {
            shouldSave = true;
            BoostModel = new PlayerBoostModel();
            BoostModel.SetDefaultStartingData();
        }

        if (SettingsModel == null)
        {
            shouldSave = true;
            SettingsModel = new PlayerSettingsModel();
            SettingsModel.SetDefaultStartingData();
        }

        if (AchievementsModel == null)
        {
            shouldSave = true;
            AchievementsModel = new PlayerAchievementsModel();
            AchievementsModel.SetDefaultStartingData();
        }

        if (TutorialProgressModel == null)
        {
            shouldSave = true;
            TutorialProgressModel = new PlayerTutorialProgressModel();
            TutorialProgressModel.SetDefaultStartingData();
        }

        // Writing at once means a first run or a reset leaves all six files on disk, even with no
        // network.
        if (shouldSave)
        {
            SaveModelsLocally();
        }
    }
}

/// <summary>
/// Runs one server sync for SaveData: gates on kill switch, reachability and Parse login,
/// optionally reconciles with server data, then uploads the models and user. Every success report
/// is folded into one result.
/// </summary>
public class SaveDataSynchroniser
{
    /// <summary>
    /// Invoked only when every step of a sync reported success.
    /// </summary>
    public Action SyncSuccessEvent;

    private SaveData m_saveData;
    private GameObject m_choicePopup;

    public SaveDataSynchroniser(SaveData saveDataModel, GameObject choicePopup)
    {
        m_saveData = saveDataModel;
        m_choicePopup = choicePopup;
    }

    /// <summary>
    /// Unless the sync was abandoned because authentication was lost while waiting for login,
    /// successCallback gets the combined result, or false when the gate checks fail. Every mode
    /// other than LocalOnly ends with an upload, including SyncDownOnly after it has pulled data.
    /// </summary>
    public IEnumerator TrySyncData(SaveData.SaveType saveType, bool overwriteRemoteData, Action<bool> successCallback)
    {
        if (saveType == SaveData.SaveType.LocalOnly)
            yield break;

        bool isEnabledFromKillswitch = false;
        bool killswitchCallback = false;
        // The kill switch answers through a callback; the flag pair lets the coroutine poll each
        // frame until the answer arrives.
        Singleton<KillSwitchManager>.Instance.GetIsEnabled("SAVEDATASYNC_ENABLED", (enabled => { isEnabledFromKillswitch = enabled; killswitchCallback = true; }));

        while (!killswitchCallback)
        {
            yield return null;
        }

        if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified && 
            Singleton<ParseStateManager>.Instance.IsAuthenticated &&
            isEnabledFromKillswitch)
        {
            DebugLog.Log("[SaveDataSync] Start Syncing..");
            // Losing authentication while waiting for login ends the coroutine without calling
            // successCallback.
            while (!Singleton<ParseStateManager>.Instance.IsLoggedInToParse)
            {
                yield return null;
                if (!Singleton<ParseStateManager>.Instance.IsAuthenticated)
                {
                    yield break;
                }
            }

            DebugLog.Log("[SaveDataSync] Fetch User!");
            bool fetchedUser = false;
            // The continuation sets the flag however the fetch ends, so a failed fetch does not
            // stall the sync; the user keys are then read from whatever state the fetch left.
            ParseUser.CurrentUser.FetchAsync().ContinueWith(user =>
            {
                fetchedUser = true;
            });

            while (!fetchedUser)
            {
                yield return null;
            }

            // Starts true and is ANDed with every step's report, so one false makes the whole sync
            // false. Example: the read succeeds but the batch upload fails, and the result is
            // false.
            bool dataSyncSuccessful = true;
            Action<bool> DataSyncCallback = successfulCallback =>
            {
                dataSyncSuccessful &= successfulCallback;
            };

            if (saveType == SaveData.SaveType.TwoWaySyncWithServer)
            {
                // All four keys must be on the user; otherwise there is nothing to reconcile and
                // the local models go straight to the upload.
                bool hasRemoteData = ParseUser.CurrentUser.ContainsKey("status") && 
                    ParseUser.CurrentUser.ContainsKey("progress") && 
                    ParseUser.CurrentUser.ContainsKey("boosts") && 
                    ParseUser.CurrentUser.ContainsKey("tutorial");
                if (hasRemoteData)
                {
                    var syncWaiter = ChooseRemoteOrLocalData(overwriteRemoteData, DataSyncCallback);
                    // The nested enumerator is advanced by hand, one step per frame; its own
                    // yielded values are not handed to Unity.
                    while (syncWaiter.MoveNext())
                    {
                        yield return null;
                    }
                }
            }
            else if (saveType == SaveData.SaveType.SyncDownOnly)
            {
                bool hasRemoteData = ParseUser.CurrentUser.ContainsKey("status") && 
                    ParseUser.CurrentUser.ContainsKey("progress") && 
                    ParseUser.CurrentUser.ContainsKey("boosts") && 
                    ParseUser.CurrentUser.ContainsKey("tutorial");
                if (hasRemoteData)
                {
                    var syncWaiter = ChooseRemoteData(DataSyncCallback);
                    while (syncWaiter.MoveNext())
                    {
                        yield return null;
                    }
                }
            }

            // The upload always follows, so after reconciliation the server holds whichever models
            // survived in SaveData.
            var saveWaiter = SaveUpdatedModels(DataSyncCallback);
            while (saveWaiter.MoveNext())
            {
                yield return null;
            }

            DebugLog.Log ("[SaveDataSync] Done!");
            if (dataSyncSuccessful && SyncSuccessEvent != null)
            {
                SyncSuccessEvent();
            }

            if (successCallback != null)
            {
                successCallback(dataSyncSuccessful);
            }
        }
        else if (successCallback != null)
        {
            successCallback(false);
        }
    }

    /// <summary>
    /// Takes the server models without comparing or asking; the local status still keeps its lives
    /// and regeneration time via UpdateModels.
    /// </summary>
    private IEnumerator ChooseRemoteData(Action<bool> DataSyncCallback)
    {
        DebugLog.Log("[SaveDataSync] Choosing Remote Models..");
        Dictionary<string, object> remoteModels = null;
        PlayerProgressModel remoteProgressModel = null;
        PlayerStatusModel remoteStatusModel = null;
        PlayerBoostModel remoteBoostModel = null;

        // The dictionary is kept only if all four models came back, so UpdateModels never sees a
        // partial set from here.
        var remoteModelWaiter = GetRemoteModels(models =>
        {
            if (models.ContainsKey("status") && models.ContainsKey("progress") && models.ContainsKey("boosts") && models.ContainsKey("tutorial"))
            {
                remoteModels = models;
                remoteStatusModel = (PlayerStatusModel)models["status"]; 
                remoteProgressModel = (PlayerProgressModel)models["progress"];
                remoteBoostModel = (PlayerBoostModel)models["boosts"];
            }
        }, DataSyncCallback);
        while (remoteModelWaiter.MoveNext())
        {
            yield return null;
        }

        if (remoteModels != null)
        {
            m_saveData.UpdateModels(remoteModels, true);
        }
    }

    /// <summary>
    /// Reconciles server and local data by comparing status and progress. If one side is better in
    /// both, it wins, unless overwriteRemoteData forces local. Otherwise the player picks through
    /// the popup.
    /// </summary>
    private IEnumerator ChooseRemoteOrLocalData(bool overwriteRemoteData, Action<bool> DataSyncCallback)
    {
        DebugLog.Log("[SaveDataSync] Choosing Remote/Local Models..");
        Dictionary<string, object> remoteModels = null;
        PlayerProgressModel remoteProgressModel = null;
        PlayerStatusModel remoteStatusModel = null;
        PlayerBoostModel remoteBoostModel = null;

        var remoteModelWaiter = GetRemoteModels(models =>
        {
            if (models.ContainsKey("status") && models.ContainsKey("progress") && models.ContainsKey("boosts") && models.ContainsKey("tutorial"))
            {
                remoteModels = models;
                remoteStatusModel = (PlayerStatusModel)models["status"]; 
                remoteProgressModel = (PlayerProgressModel)models["progress"];
                remoteBoostModel = (PlayerBoostModel)models["boosts"];
            }
        }, DataSyncCallback);
        while (remoteModelWaiter.MoveNext())
        {
            yield return null;
        }

        if (remoteStatusModel != null)
        {
            // Remote models refresh their local properties before IsBetterThan compares them with
            // the local ones.
            remoteStatusModel.UpdateLocalProperties();
        }
        if (remoteProgressModel != null)
        {
            remoteProgressModel.UpdateLocalProperties();
        }
        if (remoteBoostModel != null)
        {
            remoteBoostModel.UpdateLocalProperties();
        }

        // Waits for a quiet moment: an active screen that is not "GameScreen", no purchase, popup,
        // scene transition, map sequence or running round, and the map controller present. The
        // popup and model swap below then don't interrupt play.
        while(UIScreenManager.Instance.ActiveScreen == null || UIScreenManager.Instance.ActiveScreen.name == "GameScreen" || 
              PurchaseSequenceController.Instance.IsPurchaseInProgress || UIPopupManager.Instance.IsCurrentlyShowingPopup ||
              SceneTransitionManager.Instance.IsShowing() || MapSequenceController.Instance == null || MapSequenceController.Instance.IsShowingSequence ||
              GameFlowCoordinator.Instance.IsRoundRunning())
        {
            yield return null;
        }

        // Comparison and popup need the full remote set; with any part missing nothing is changed
        // here and the upload sends local data.
        if (remoteModels != null && remoteStatusModel != null && remoteProgressModel != null && remoteBoostModel != null)
        {
            //One has to be better in both data, else we default to choice control
            bool someDataIsFullyBetter = 
                (m_saveData.StatusModel.IsBetterThan(remoteStatusModel) && m_saveData.ProgressModel.IsBetterThan(remoteProgressModel)) || 
                (remoteStatusModel.IsBetterThan(m_saveData.StatusModel) && remoteProgressModel.IsBetterThan(m_saveData.ProgressModel));
            DebugLog.Log("Local Data is Better - Status: " + m_saveData.StatusModel.IsBetterThan(remoteStatusModel) + " Progress: " + m_saveData.ProgressModel.IsBetterThan(remoteProgressModel));
            DebugLog.Log("Remote Data is Better - Status: " + remoteStatusModel.IsBetterThan(m_saveData.StatusModel) + " Progress: " + remoteProgressModel.IsBetterThan(m_saveData.ProgressModel));
            

            // Example: local status is better but remote progress is better, so neither side wins
            // in both and the player is asked. overwriteRemoteData skips the question.
            if (!someDataIsFullyBetter && !overwriteRemoteData)
            {
                bool useRemoteData = false;
                SaveDataChoiceControl choiceControl = null;

                
                // On display, the popup's control is filled with the local and remote progress,
                // status and boost models, so the player can compare them.
                Action<UIPopUp> popupShownAction = choicePopup =>
                {
                    choiceControl = choicePopup.GetComponent<SaveDataChoiceControl>();
                    choiceControl.SetLocalData(m_saveData.ProgressModel, m_saveData.StatusModel, m_saveData.BoostModel);
                    choiceControl.SetRemoteData(remoteProgressModel, remoteStatusModel, remoteBoostModel);
                };

                bool responseReceived = false;
                // Dismissal records the player's choice and releases the wait below, which has no
                // timeout.
                Action<UIPopUp> popupDismissedAction = choicePopup =>
                {
                    useRemoteData = choicePopup.GetComponent<SaveDataChoiceControl>().UseRemoteData;
                    responseReceived = true;
                };

                UIPopupData data = new UIPopupData();
                data.PopupStartCallback = popupShownAction;
                data.PopupDismissedCallback = popupDismissedAction;
                UIPopupManager.Instance.DisplayPopup(m_choicePopup, data);
                while (!responseReceived)
                {
                    yield return null;
                }
                m_saveData.UpdateModels(remoteModels, useRemoteData);
            }
            else
            {
                // overwriteRemoteData always keeps local data. Example: remote is better in both
                // but overwrite is true, so UpdateModels keeps local values, and the upload then
                // replaces the server copy.
                bool remoteDataIsBetter = remoteStatusModel != null && remoteProgressModel != null && remoteStatusModel.IsBetterThan(m_saveData.StatusModel) && remoteProgressModel.IsBetterThan(m_saveData.ProgressModel);
                m_saveData.UpdateModels(remoteModels, remoteDataIsBetter && !overwriteRemoteData);
            } 
        }
    }

    /// <summary>
    /// Queries the current user by objectId with the four model pointers included. Success requires
    /// exactly one result. The dictionary gets only the keys the fetched user holds and is empty on
    /// failure. The success report goes out before the models callback.
    /// </summary>
    private IEnumerator GetRemoteModels(Action<Dictionary<string, object>> callback, Action<bool> DataSyncCallback)
    {
        var pq = new ParseQuery<ParseUser>()
            .WhereEqualTo("objectId", ParseUser.CurrentUser.ObjectId)
            .Include("status")
            .Include("progress")
            .Include("boosts")
            .Include("tutorial");

        // The waiter is polled once per frame until the query completes.
        var pqw = new ParseQueryWaiter<ParseUser>(pq);
        while (!pqw.IsDone())
        {
            yield return null;
        }

        bool success = pqw.GetResult().Count == 1;
        Dictionary<string, object> models = new Dictionary<string, object>();
        if (success)
        {
            var userFetched = pqw.GetResult()[0];

            if (userFetched.ContainsKey("status"))
            {
                models.Add("status", userFetched.Get<PlayerStatusModel>("status"));
            }
            if (userFetched.ContainsKey("progress"))
            {
                models.Add("progress", userFetched.Get<PlayerProgressModel>("progress"));
            }
            if (userFetched.ContainsKey("boosts"))
            {
                models.Add("boosts", userFetched.Get<PlayerBoostModel>("boosts"));
            }
            if (userFetched.ContainsKey("tutorial"))
            {
                models.Add("tutorial", userFetched.Get<PlayerTutorialProgressModel>("tutorial"));
            }
        }

        DataSyncCallback(success);
        callback(models);
    }

    /// <summary>
    /// Points the user at the four current models, fills Facebook details, and gives every model a
    /// public-read, owner-write ACL. It then batch-saves the models and saves the user with up to
    /// three attempts.
    /// </summary>
    private IEnumerator SaveUpdatedModels(Action<bool> DataSyncCallback)
    {
        DebugLog.Log ("[SaveDataSync] Saving Updating Models");
        ParseUser.CurrentUser["status"] = m_saveData.StatusModel;
        ParseUser.CurrentUser["progress"] = m_saveData.ProgressModel;
        ParseUser.CurrentUser["boosts"] = m_saveData.BoostModel;
        ParseUser.CurrentUser["tutorial"] = m_saveData.TutorialProgressModel;


        // Facebook id and name are copied into the status model before the batch send, so they
        // reach the server with this upload.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            while (!Singleton<FacebookManager>.Instance.HasInitialisedProfile())
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId))
            {
                m_saveData.StatusModel.FacebookId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }

            if (!string.IsNullOrEmpty(Singleton<FacebookManager>.Instance.Profile.ProfileData.Name))
            {
                m_saveData.StatusModel.PlayerName = Singleton<FacebookManager>.Instance.Profile.ProfileData.Name;
            }
        }

        // Anyone may read these models, but only the current user may write them.
        var acl = new ParseACL(ParseUser.CurrentUser);
        acl.PublicReadAccess = true;
        acl.PublicWriteAccess = false;

        m_saveData.StatusModel.ACL = acl;
        m_saveData.ProgressModel.ACL = acl;
        m_saveData.BoostModel.ACL = acl;
        m_saveData.TutorialProgressModel.ACL = acl;

        // Models are saved before the user, so the user's pointers refer to stored objects; only
        // this batch result goes into the overall success flag.
        var allModelsSender = new ParseBatchSendWaiter<ParseObject>(new List<ParseObject>() { m_saveData.StatusModel, m_saveData.ProgressModel, m_saveData.BoostModel, m_saveData.TutorialProgressModel });
        while (!allModelsSender.IsFinished())
        {
            yield return null;
        }
        DataSyncCallback(allModelsSender.WasSuccessful());

        DebugLog.Log ("[SaveDataSync] Saving Updated User");
        // The user save is retried until it succeeds or three attempts finish. attempts is counted
        // in the continuation, and this result is not reported to DataSyncCallback.
        int attempts = 0;
        bool success = false;
        bool complete = false;
        while (!success && attempts < 3)
        {
            complete = false;
            ParseUser.CurrentUser.SaveAsync().ContinueWith(task =>
                {
                    success = task.IsCompleted && !(task.IsFaulted || task.IsCanceled);
                    complete = true;
                    attempts++;
                }
            );

            while (!complete)
            {
                yield return null;
            }
        }
    }
}
