/*
 * Supplies feature on/off flags that are loaded from a downloaded JSON asset. Start registers for
 * the asset. When the asset arrives, its text is deserialised into a model, and every stored
 * callback is called with its key's value. GetIsEnabled answers at once if a model is already
 * held. It always stores the callback as well, so that callback runs again each time a model is
 * loaded.
 */
using UnityEngine;
using ZalviZo;
using Newtonsoft.Json;

public class KillSwitchManager : Singleton<KillSwitchManager>
{
    public delegate void IsEnabledCallback(bool isEnabled);

    class RegisteredCallback
    {
        public string m_key;

        public IsEnabledCallback m_callback;
    }

    KillSwitchModel m_killSwitchModel;

    string m_fileIdentifier = "KillSwitchData";

    bool m_isLoaded = false;

    System.Collections.Generic.List<RegisteredCallback> m_callbackList = new System.Collections.Generic.List<RegisteredCallback>();

    public KillSwitchManager()
        : base()
    {
    }

    void Start()
    {
        AssetVersionCatalogue.Instance.RegisterForAsset(m_fileIdentifier, GotKillSwitchData, null);
    }

    /// <summary>
    /// Returns true when the asset text deserialises and the model is handed on. Any exception
    /// during reading or parsing is logged and gives false, and the earlier model, if any, is kept.
    /// </summary>
    bool GotKillSwitchData(DownloadableAsset da)
    {
        DebugLog.Log("[KillSwitchManager] Got that kill switch data: version " + da.FileVersion);

        bool returnValue = false;

        try
        {
            string csvData = da.GetText();

            KillSwitchModel killSwitchModel = JsonConvert.DeserializeObject<KillSwitchModel>(csvData);

            KillSwitchManager.Instance.HandleModelLoaded(killSwitchModel);

            returnValue = true;
        }
        catch
        {
            DebugLog.LogError("[KillSwitchManager] Failed to load kill switch!");

            returnValue = false;
        }

        return returnValue;
    }

    public void HandleModelLoaded(KillSwitchModel killSwitchModel)
    {
        m_killSwitchModel = killSwitchModel;

        foreach(RegisteredCallback cb in m_callbackList)
        {
            // A callback registered twice for the same key is called twice, once per stored entry.
            cb.m_callback(m_killSwitchModel.GetIsEnabled(cb.m_key));
        }
    }

    public void GetIsEnabled(string key, IsEnabledCallback callback)
    {
        if(m_killSwitchModel != null)
        {
            callback(m_killSwitchModel.GetIsEnabled(key));
        }

        // Registration happens even after an immediate answer, so a caller registered after
        // loading is called once now and again on each later load.
        RegisteredCallback rc = new RegisteredCallback();
        rc.m_callback = callback;
        rc.m_key = key;
        m_callbackList.Add(rc);
    }

}
