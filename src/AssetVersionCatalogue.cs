using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml.Serialization;
using BestHTTP;
using System.IO;
using System;
using Newtonsoft.Json;

/// <summary>
/// AssetVersionCatalogue tracks specific file based assets.
/// Downloadable and Built-In. AssetBundles, ScriptableObjects, and Text Assets
/// </summary>

public class AssetVersionCatalogue : ZalviZo.Singleton<AssetVersionCatalogue>
{
    [Serializable]
    public class BuiltInAsset
    {
        [SerializeField]
        public TextAsset m_asset; //The JSON Asset
        [SerializeField]
        public string m_identifier; //From the JSON or hard coded
        [SerializeField]
        public int m_versionNumber; //Version number of the asset
    }

    //Info about all our Built In Assets
    [SerializeField]
    private BuiltInAsset[] m_builtInAssets;

    //Whether we only get data from local gamedata files and ignore the parse server
    private bool m_useLocalOnly = false;

    //Assets we have already or are cached to disk
    private List<DownloadableAsset> m_cachedAssets = new List<DownloadableAsset>();
    public List<DownloadableAsset> CachedAssets { get { return m_cachedAssets; } }

    //Assets that we need to download
    private List<DownloadableAsset> m_toDownload = new List<DownloadableAsset>();
    public List<DownloadableAsset> AssetsToDownload {get {return m_toDownload;}}

    //Controls whether we should attempt downloading assets or not (ie for when in world map/activty game)
    private bool m_isPaused = false;

    //We have initialised our asset version catalogue and are good to go!
    public bool Initialised {get;private set;}

    //Assets that have been loaded from asset bundles
    private Dictionary<string, AssetBundle> m_loadedAssetBundles = new Dictionary<string, AssetBundle>();

    //Callbacks we have registered with the catalogue
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetAddedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetRemovedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();

    //A signal whenever a new asset is downloaded or removed
    public event System.Action OnAnyNewData;

    private string GetFilename()
    {
        return DataPathResolver.persistentDataPath + "/AssetVersions" + ZalviZo.Singleton<VersionNumber>.Instance.GetVersionString().Replace(".", "_") + ".dat";
    }

    /// <summary>
    /// Remove each cached asset bundle that is no longer supported by our current version number
    /// </summary>
    private void ClearUpOldData()
    {
        DirectoryInfo info = new DirectoryInfo(DataPathResolver.persistentDataPath);
        FileInfo[] infoFile = info.GetFiles();

        foreach (FileInfo file in infoFile)
        {
            string fileNameLower = file.Name;
            if(fileNameLower.Contains("_VER_") && !fileNameLower.Contains(".json"))
            {
                bool shouldDelete = false;
                foreach(DownloadableAsset asset in m_cachedAssets)
                {
                    if(asset.GetPath().ToLower() == file.FullName.ToLower())
                    {   
                        shouldDelete = true;
                    }
                }
                if(!shouldDelete)
                {  
                    try{File.Delete(file.FullName);}catch{}
                }
            }
        }
    }

    private IEnumerator Start()
    {
        GameFlowCoordinator.Instance.OnRoundBegin += delegate { PauseDownloads(true); };
        GameFlowCoordinator.Instance.OnRoundExit += delegate { PauseDownloads(false); };
        NewSessionDetector.Instance.OnNewSessionStart += HandleOnNewSessionStart;

        //Check our build config to see if we only want to use local data
        m_useLocalOnly  = BuildConfig.Instance.GetUseLocalFilesOnly();
        Parse.ParseObject.RegisterSubclass<DownloadableAsset>();

        //Just use builtin files then exit
        if(m_useLocalOnly)
        {
            DebugLog.LogWarning("[AssetVersionCatalogue] Using Local Data only!!");
        }

        //Load our cached data from local storage
        m_cachedAssets = new List<DownloadableAsset>();
        List<DownloadableAsset> cachedData = new List<DownloadableAsset>();
        try
        {
            if(FileSystem.Provider.Exists(GetFilename(), FileSystem.FileType.FileCacheHighImportance))
            {
                string data = FileSystem.Provider.ReadAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance);
                cachedData = JsonConvert.DeserializeObject<List<DownloadableAsset>>(data);
                if(cachedData == null)
                {
                    //Json conversion failed (corrupt data file?)
                    cachedData = new List<DownloadableAsset>();
                }
                //Chances it's been corrupted during development
                cachedData.RemoveAll(da => string.IsNullOrEmpty(da.FileIdentifier));
            }
            else
            {
                cachedData = new List<DownloadableAsset>();
            }
        }
        catch(Exception e)
        {
            DebugLog.LogError(e);
        }

        //Load all our assets from disk
        foreach(DownloadableAsset da in cachedData)
        {
            bool success = LoadAsset(da, false, false);
            //Already assumed to work nicely in LoadAsset
        }       

        //Fire new data here to force any loading TVs to clear their asset list
        if(OnAnyNewData != null) OnAnyNewData();

        //Take a crack at memory cleanup...
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        //Trim data for last version
        if(cachedData.Count>0)
        {
            ClearUpOldData();
        }

        if (!m_useLocalOnly)
        {
            yield return StartCoroutine(UpdateCatalogue());
            Initialised = true;
        }
        else
        {
            yield return StartCoroutine(HandleBuiltInAssets());
            Initialised = true;
        }
    }

    private void HandleOnNewSessionStart()
    {
        if(Initialised && !m_useLocalOnly)
        {
            StartCoroutine(UpdateSessionCatalogue());
        }
    }

    /// <summary>
    /// Check the dictionary to see if an asset has any callbacks registered
    /// </summary>
    public bool IsAssetCallbackRegestered(string identifier)
    {
        return m_assetAddedCallBackDictionary.ContainsKey(identifier) || m_assetRemovedCallBackDictionary.ContainsKey(identifier);
    }

    /// <summary>
    /// Resends current cached asset messages for each type- this is so you can clear your loading lists and reload
    /// </summary>
    public void DebugReloadCurrentCachedAssets()
    {
        foreach(DownloadableAsset asset in m_cachedAssets)
        {
            if( m_assetRemovedCallBackDictionary.ContainsKey(asset.FileIdentifier))
            {
                m_assetRemovedCallBackDictionary[asset.FileIdentifier](asset);
            }
            if(m_assetAddedCallBackDictionary.ContainsKey(asset.FileIdentifier))
            {
                m_assetAddedCallBackDictionary[asset.FileIdentifier](asset);
            }
        }
    }

    /// <summary>
    /// To be called when in world map (etc) so we dont' do any loading/BG work
    /// </summary>
    public void PauseDownloads(bool pause)
    {
        m_isPaused = pause;
    }

    /// <summary>
    /// Unregister our functio to deal with downloadable assets
    /// </summary>
    public void UnregisterCallbacksForAsset(string identifier)
    {
        if(!string.IsNullOrEmpty(identifier))
        {
            if(m_assetAddedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetAddedCallBackDictionary.Remove(identifier);
            }
            if(m_assetRemovedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetRemovedCallBackDictionary.Remove(identifier);
            }
        }
    }

    /// <summary>
    /// Callback that happens whenever an asset with an identifier is added (or is already here)
    /// </summary>
    /// <param name="identifier">The identifier to listen for</param>
    /// <param name="assetAddedCallback">Add callback- returns success true /false</param>
    /// <param name="assetRemovedCallback">A callback for when the asset is removedd so we can unload stuff (or download a new version), normally just translates to loader destroy</param>
    public void RegisterForAsset(string identifier, Func<DownloadableAsset,bool> assetAddedCallback, Func<DownloadableAsset, bool> assetRemovedCallback = null)
    {
        if(m_assetAddedCallBackDictionary.ContainsKey(identifier))
        {
            m_assetAddedCallBackDictionary[identifier] += assetAddedCallback;
        }
        else
        {
            m_assetAddedCallBackDictionary[identifier] = assetAddedCallback;
        }

        if(assetRemovedCallback != null)
        {
            if(m_assetRemovedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetRemovedCallBackDictionary[identifier] += assetRemovedCallback;
            }
            else
            {
                m_assetRemovedCallBackDictionary[identifier] = assetRemovedCallback;
            }
        }

        //Run the callback for currently cached assets (could happen multiple times if there's a system within a given set)
        List<DownloadableAsset> toRemove = new List<DownloadableAsset>();
        foreach(DownloadableAsset ca in m_cachedAssets)
        {
            if(ca.FileIdentifier == identifier)
            {
                bool isLoaded = assetAddedCallback(ca);
                if(!isLoaded)
                {
                    toRemove.Add(ca);
                }
            }
        }

        //Try unloading and removing failed assetss
        foreach(DownloadableAsset rm in toRemove)
        {
            UnloadAsset(rm, false, true);
        }
    }

    /// <summary>
    /// Return all objects of a given type supported by all cached asset bundles
    /// </summary>
    public List<T> LoadAllFromAssetBundles<T>() where T : UnityEngine.Object
    {
        List<T> allLoaded = new List<T>();

        foreach(AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if(ab!=null)
            {
                UnityEngine.Object[] arr = ab.LoadAllAssets(typeof(T));
                foreach(UnityEngine.Object i in arr)
                {
                    if(i is T)
                    {
                        allLoaded.Add((T)i);
                    }
                }
            }
        }

        return allLoaded;
    }

    /// <summary>
    /// Load a given instance of an object with the identifier string from bundles
    /// </summary>
    public UnityEngine.Object LoadFromAssetBundles(string identifier)
    {
        UnityEngine.Object loadedObj = null;

        foreach(AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if(ab != null && ab.Contains(identifier))
            {
                loadedObj = ab.LoadAsset(identifier);
                break; //Note: just returns first found
            }
        }

        return loadedObj;
    }

    private IEnumerator HandleBuiltInAssets()
    {
        //for each builtin asset, create a downloadable asset object for it
        foreach(BuiltInAsset bia in m_builtInAssets)
        {
            bool shouldAdd = true;
            DownloadableAsset toRemove = null;
            foreach(DownloadableAsset compare in m_cachedAssets)
            {
                if(compare.FileIdentifier == bia.m_identifier)
                {
                    if(bia.m_versionNumber < compare.FileVersion)
                    {
                        shouldAdd = false;
                    }
                    else
                    {
                        toRemove = compare;
                    }
                }
            }
            if(toRemove != null)
            {
                UnloadAsset(toRemove, false, false);
            }

            if(shouldAdd)
            {
                DownloadableAsset da = new DownloadableAsset();
                da.FileIdentifier = bia.m_identifier;
                da.FileVersion = bia.m_versionNumber;

                FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, bia.m_asset.bytes);
                LoadAsset(da, false, false);
            }
            yield return null;
        }

        //Drop the TextAsset references here so that they don't stay in memory
        DebugLog.Log("[AVC] Forcibly Unloading built in assets!");
        foreach(BuiltInAsset bia in m_builtInAssets)
        {
            bia.m_asset = null;            
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();


        if(OnAnyNewData != null) OnAnyNewData();

        //Save our changes
        SaveAssetList();
    }

    /// <summary>
    /// Update we do every time we find out we have a new session
    /// </summary>
    private IEnumerator UpdateSessionCatalogue()
    {
        DebugLog.Log("[AssetVersionCatalogue] Waiting for game ready...");
        while(m_isPaused)
        {
            yield return null;
        }
        DebugLog.Log("[AssetVersionCatalogue] Game ready - checking for new versions");
        yield return StartCoroutine(CheckForNewVersions());

        DebugLog.Log("[AssetVersionCatalogue] Starting downloads...");

        DoDownloads();
    }
    
    /// <summary>
    /// Update we do everytime we load the game
    /// </summary>
    private IEnumerator UpdateCatalogue ()
    {
        DebugLog.Log("[AssetVersionCatalogue] Handling built in assets...");
        //First check for built in data and load them
        yield return StartCoroutine(HandleBuiltInAssets());

        //Do this stuff in the bg when we want to...
        DebugLog.Log("[AssetVersionCatalogue] Waiting for game ready...");
        while(m_isPaused)
        {
            yield return null;
        }
        DebugLog.Log("[AssetVersionCatalogue] Game ready - checking for new versions");
        yield return StartCoroutine(CheckForNewVersions());

        DebugLog.Log("[AssetVersionCatalogue] Starting downloads...");
        DoDownloads();
    }

    /// <summary>
    /// Keep trying to download a file until it is loaded or dropped from the download list
    /// </summary>
    private IEnumerator AttemptDownloadOf(DownloadableAsset da)
    {
        //Wait until we attempt to download
        yield return null;

        //Will keep attempting the download until the file is gone from the download list
        while(m_toDownload.Contains(da))
        {
            string url = da.GetCorrectURL();

            if(string.IsNullOrEmpty(url))
            {
                if(m_toDownload.Contains(da))
                {
                    m_toDownload.Remove(da);
                    DebugLog.LogError("[AssetVersionCatalogue] DownloadableAsset missing file ("+da.FileIdentifier + "-"+da.FileVersion+")");
                }
            }
            else
            {
                DebugLog.Log("[AssetVersionCatalogue] Starting download of: " + url);
                HTTPRequest downloader = new HTTPRequest(new Uri(url));
                downloader.Send();

                yield return StartCoroutine(downloader);

                if (downloader.Response != null && downloader.Response.IsSuccess)
                {
                    da.Status = "DONE";

                    //If we have paused, should we bother saving our download?
                    while(m_isPaused)
                    {
                        yield return null;
                    }
                   
                    if(m_toDownload.Contains(da))
                    {
                        DebugLog.Log("[AssetVersionCatalogue] Asset downloaded: " + da.FileIdentifier + " version "+da.FileVersion);

                        //Our new cache data for assets
                        FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, downloader.Response.Data);

                        //Add in new asset file (will remove the old one not needed if one was added))
                        DownloadableAsset toRemove = null;
                        foreach(DownloadableAsset existing in m_cachedAssets)
                        {
                            if(existing.FileIdentifier == da.FileIdentifier)
                            {
                                toRemove = existing;
                            }
                        }

                        if(toRemove != null)
                        {
                            UnloadAsset(toRemove, false, false);
                        }

                        //Null out the http request
                        downloader.Dispose();
                        downloader = null;

                        bool loadedAsset = LoadAsset(da, true, true);
                        if(loadedAsset)
                        {   
                            if(m_toDownload.Contains(da))
                            {
                                m_toDownload.Remove(da);
                            }
                            break;
                        }
                        else
                        {
                            //IF our asset failed to load for some reason- add it to the loading list once again and try again in a bit.
                            if(!m_toDownload.Contains(da))
                            {
                                m_toDownload.Add(da);
                            }
                            da.Status = "ERROR! - retrying shortly...";
                            yield return new WaitForSeconds(3.0f);
                        }
                    }
                }
                else
                {
                    //Null the request
                    downloader.Dispose();
                    downloader = null;

                    da.Status = "ERROR! - retrying shortly...";
                    yield return new WaitForSeconds(3.0f);
                }
            }
        }

        //Success
    }

    private void DoDownloads()
    {
        DebugLog.Log("[AssetVersionCatalogue] Downloading assets: "+m_toDownload.Count);

        //Create coroutines for each download that will attempt to download until the file is downloaded
        //1 coroutine per file to download
        foreach(DownloadableAsset da in m_toDownload)
        {
            StartCoroutine(AttemptDownloadOf(da));
        }
    }

    /// <summary>
    /// Save our current asset list to disk
    /// </summary>
    private void SaveAssetList()
    {
        DebugLog.Log("[AssetVersionCatalogue] Saving Asset List");
        FileSystem.Provider.WriteAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance, JsonConvert.SerializeObject(m_cachedAssets, Formatting.Indented));
    }

    /// <summary>
    /// Search the cached DownloadableAssets for one that matches the string given
    /// </summary>
    public DownloadableAsset GetAssetFromName(string id)
    {   
        foreach(DownloadableAsset da in m_cachedAssets)
        {
            if(da.FileIdentifier == id)
            {
                return da;
            }
        }
        return null;
    }


    /// <summary>
    /// Return the current locale of tthe player and return it, else null
    /// </summary>
    public string GetPlayerLocaleString()
    {
        string myLocale = null;
        #if UNITY_ANDROID
        using(AndroidJavaClass currLocale = new AndroidJavaClass("java/util/Locale")) 
        {
          using(AndroidJavaObject locale = currLocale.CallStatic<AndroidJavaObject>("getDefault"))
          {
              myLocale = locale.Call<string>("toString");
          }
        }
        #endif
        return myLocale;
    }


    /// <summary>
    /// Go and attempt to work out what we need to download given our version number
    /// </summary>
    private IEnumerator CheckForNewVersions()
    {
        //Only query once our save data is loaded
        while(!SaveData.Instance.Initialised)
        {
            yield return null;
        }

        DebugLog.Log("[AssetVersionCatalogue] Checking for new data");

        //Send the query
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["version"] = VersionNumber.Instance.GetVersionFloatingPointNumber();
        data["uniqueKey"] = SaveData.Instance.StatusModel.UniqueUserId;
        data["newUser"] = !SaveData.Instance.StatusModel.HasDownloadedDataBefore;
        data["languageRegion"] = Application.systemLanguage.ToString();
        data["payer"] = SaveData.Instance.ProgressModel.TrackedPlayerSpendInDollars > 0;
        data["currentLevel"] = SaveData.Instance.StatusModel.CurrentLevel;
        data["languageLocale"] = GetPlayerLocaleString();

        var waiter = new ZalviZo.ParseCloudCallWaiter<List<object>>("getItemsToDownload", data);

        //Parse has the perform order as - get data, error occurred, then complete
        //Can't be done as checking the error before the coroutine completed would sometimes return errors when there were none
        //This is all fine as error handling only runs when the this coroutine has completed
        while(!waiter.IsDone())
        {
            yield return null;
        }
        
        DebugLog.Log("[AssetVersionCatalogue] Query complete");
        if(!waiter.IsError())
        {
            SaveData.Instance.StatusModel.HasDownloadedDataBefore = true;

            //We now have a massive list of mixed objects
            List<object> retrieved = waiter.GetResult();

            //Extract all our DownloadableAsset and drm strings
            List<DownloadableAsset> allNewAssets = new List<DownloadableAsset>();
            List<string> allDRm = new List<string>();

            foreach(object o in retrieved)
            {
                if(o is DownloadableAsset)
                {
                    allNewAssets.Add(o as DownloadableAsset);
                }
                else if(o is string)
                {
                    allDRm.Add(o as string);
                }

            }

            //Replace any old AB tests with the ones we got now
            SaveData.Instance.StatusModel.ActiveABTests = string.Join(",",allDRm.ToArray());

            //Clear existing list of new files to download
            m_toDownload.Clear();

            //Unload withdrawn or unsupported assets, then queue any newer valid assets for download
            foreach(DownloadableAsset da in allNewAssets)
            {
                if(da.HasBeenWithdrawn() || !da.SupportsCurrentVersion())
                {
                    DownloadableAsset toDisable = m_cachedAssets.Find(
                        delegate(DownloadableAsset ca) 
                        {
                            return ca.FileIdentifier == da.FileIdentifier && da.FileVersion == ca.FileVersion;
                    });
                    if(toDisable != null)
                    {
                        UnloadAsset(toDisable, true, true);
                    }
                }

                bool shouldAdd = 
                    da.IsValidForCurrentDate () && 
                    !da.HasBeenWithdrawn () && 
                    da.SupportsCurrentVersion () && 
                    !String.IsNullOrEmpty(da.FileIdentifier) &&
                    !String.IsNullOrEmpty(da.GetCorrectURL());
           
                if(shouldAdd)
                {   //already have
                    foreach(DownloadableAsset ca in m_cachedAssets)
                    {
                        //Matching File Identifier
                        if(ca.FileIdentifier == da.FileIdentifier && ca.IsValidForCurrentDate())
                        {
                            if(da.FileVersion < ca.FileVersion)
                            {
                                shouldAdd = false;
                            }
                            else if(da.FileVersion == ca.FileVersion && da.AbTestTag == ca.AbTestTag)
                            {
                                shouldAdd = false;
                            }
                        }
                    }
                }

                if(shouldAdd)
                {
                    //Check if there's an existing one of these - and if so let it get removed from the to download list
                    DownloadableAsset toRemove = null;

                    DownloadableAsset toAdd = da; //<-- the default add in this version, even if there's no removing

                    foreach(DownloadableAsset ad in m_toDownload)
                    {
                        if(ad.FileIdentifier == da.FileIdentifier)
                        {
                            if(da.FileVersion > ad.FileVersion)
                            {
                                //Replace with newer one
                                toRemove = ad;
                            }
                            else
                            {
                                toAdd = null;
                            }
                            break; //only one of any file identifier can be downloading
                        }
                    }

                    if(toRemove != null)
                    {
                        m_toDownload.Remove(toRemove);
                    }

                    if(toAdd != null)
                    {
                        m_toDownload.Add(toAdd);
                    }
                }
            }
        }
        else
        {
            DebugLog.Log("[AssetVersionCatalogue] Parse Query error getting new data...");
        }
    }

    private bool LoadAsset(DownloadableAsset da, bool performSaveAfter, bool callNewData)
    {
        if(!FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance) || !da.IsValidForCurrentDate())
        {
            if(m_toDownload.Contains(da))
            {
                m_toDownload.Remove(da);
            }
            if(m_cachedAssets.Contains(da))
            {
                m_cachedAssets.Remove(da);
            }
            return false;
        }

        AssetBundle assetBundle = null;
        bool success = true;
        if(da.IsAssetBundle)
        {
            assetBundle = AssetBundle.LoadFromFile(da.GetPath());
            success = assetBundle!=null;
        }
        if(m_toDownload.Contains(da))
        {
            m_toDownload.Remove(da);
        }
        if(success)
        {
            //Now handle the object
            if(da.IsAssetBundle && assetBundle != null)
            {   
                m_loadedAssetBundles[da.FileIdentifier] = assetBundle;
            }

            //No adding duplicates
            if(!m_cachedAssets.Contains(da))
            {
                m_cachedAssets.Add(da);
            
                //Save the list if we want to perform a save operation
                if(performSaveAfter)
                {
                    SaveAssetList();
                }
            }
         
            //Load object(s) and register for... we don't always want to report our list changes but we might want to reload existing
            Func<DownloadableAsset,bool> del;
            m_assetAddedCallBackDictionary.TryGetValue(da.FileIdentifier, out del);

            if(del != null)
            {
                success = del(da);
            }

            if(!success && !String.IsNullOrEmpty(da.GetPath()))
            {
                if(FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance))
                {
                    //No one wanted it, just remove it from the asset list...
                    FileSystem.Provider.Delete(da.GetPath(), FileSystem.FileType.FileCacheHighImportance);
                    m_cachedAssets.Remove(da);
                    if(assetBundle != null && m_loadedAssetBundles.ContainsKey(da.FileIdentifier))
                    {
                        m_loadedAssetBundles[da.FileIdentifier].Unload(false);
                        m_loadedAssetBundles.Remove(da.FileIdentifier);
                    }
                }
            }

            //Update UI and signal if downloading added something new
            if(OnAnyNewData != null && callNewData)
            {
                OnAnyNewData();
            }
        }
        else
        {
            DebugLog.LogError("[AssetVersionCatalogue] Error Loading AssetBundle: "+da.GetPath());
        }

        //Take a crack at memory cleanup...
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        return success;
    }

    private void UnloadAsset(DownloadableAsset asset, bool performSaveAfter, bool callNewData)
    {
        //Unload  object
        if(asset.IsAssetBundle && m_loadedAssetBundles.ContainsKey(asset.FileIdentifier))
        {
            //Destroy the old one...it might have a TV destroying assets as well
            m_loadedAssetBundles[asset.FileIdentifier].Unload(false);
            m_loadedAssetBundles.Remove(asset.FileIdentifier);
        }
        //Clean up list
        m_cachedAssets.Remove(asset);
        
        if(performSaveAfter)
        {
            SaveAssetList();
        }

        //Callback if desired (without it we only unloaded)
        bool success = true;
        Func<DownloadableAsset,bool> del;
        m_assetRemovedCallBackDictionary.TryGetValue(asset.FileIdentifier, out del);
        if(del != null)
        {
            success = del(asset);
        }

        //Update UI and signal if downloading added something new
        if(OnAnyNewData != null && callNewData)
        {
            OnAnyNewData();
        }
    }
}
