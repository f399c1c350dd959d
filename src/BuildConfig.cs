/*
 * Exposes the active build profile's switches to the rest of the game through a scene singleton
 * that survives scene loads. The selected profile can be replaced at runtime, either directly or
 * by looking it up by name in the serialized list of available profiles. Every getter reads
 * straight from whichever profile is current at that moment. BuildProfile is the JSON- and
 * Unity-serializable set of flags, and its constructor fills in release-style defaults.
 */
using Newtonsoft.Json;
using ZalviZo;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildConfig : Singleton<BuildConfig>
{

    /// <summary>
    /// The Android store this build targets. It is set in the inspector or through
    /// SetAndroidAppStore and is independent of the selected profile.
    /// </summary>
    public enum AndroidAppStore
    {
        GooglePlay,
        Amazon,
        SamsungApps
    }

    [SerializeField]
    AndroidAppStore m_androidAppStore;

    [SerializeField]
    BuildProfile m_selectedBuildProfile;

    [SerializeField]
    DebugPanel m_debugPanel;

    [SerializeField]
    DebugPanelMediator m_debugPanelMediator;

    [SerializeField]
    ConsoleWindow m_consoleWindow;

    
    [SerializeField]
    List<BuildProfile> m_allAvailableBuildProfiles = new List<BuildProfile>();

    void Awake()
    {
        // Runs once when the object is created, and the selected profile must already be assigned
        // in the inspector. Switching profiles later does not change logging.
        if (m_selectedBuildProfile.m_noLogging == true)
        {
            DebugLog.SetLogging(false);
        }

        // Keeps this object alive across scene loads so the profile choice persists.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// In Development builds - this is to help with not being able to unpurchase consumables which is required more than once
    /// </summary>
    public bool GetAreIAPsEnabled()
    {
        // Inverted: a profile that bypasses IAPs reports them as disabled.
        return !m_selectedBuildProfile.m_bypassIAPs;
    }

    public bool GetIsDebugEnabled()
    {
        return m_selectedBuildProfile.m_showDebugButton;
    }

    public bool GetIsConsoleEnabled()
    {
        return m_selectedBuildProfile.m_showConsole;
    }

    /// <summary>
    /// In Development builds - this determines if the game should depend on server side files for definitions (level area etc.)
    /// </summary>
    public bool GetUseLocalFilesOnly()
    {
        return m_selectedBuildProfile.m_useLocalFilesOnly;
    }

    public BuildProfile.AmplitudeState GetAmplitudeState()
    {
        return m_selectedBuildProfile.m_amplitudeState;
    }

    public bool GetIsTeamplayEnabled()
    {
        return m_selectedBuildProfile.m_enableTeamPlay;
    }

    public AndroidAppStore GetAndroidAppStore()
    {
        return m_androidAppStore;
    }

    public void SetAndroidAppStore(AndroidAppStore appStore)
    {
        m_androidAppStore = appStore;
    }

    public bool ShouldUseDevelopmentParseServer()
    {
        return m_selectedBuildProfile.m_useDevelopmentParseServer;
    }

    public BuildProfile GetCurrentBuildProfile()
    {
        return m_selectedBuildProfile;
    }

    /// <summary>
    /// A linear search by name. With no match the current profile stays selected, and if several
    /// profiles share the name the last one wins.
    /// </summary>
    public void SetCurrentBuildProfileByName(string profileName)
    {
        foreach (var bp in m_allAvailableBuildProfiles)
        {
            if (bp.m_profileName == profileName)
            {
                SetCurrentBuildProfile(bp);
            }
        }
    }

    public void SetCurrentBuildProfile(BuildProfile buildProfile)
    {
        m_selectedBuildProfile = buildProfile;
    }

    /// <summary>
    /// Returns the serialized list itself, so changes made by a caller alter the available
    /// profiles.
    /// </summary>
    public List<BuildProfile> GetAllAvailableBuildProfiles()
    {
        return m_allAvailableBuildProfiles;
    }
}

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BuildProfile
{
    /// <summary>
    /// Json.NET creates the object through this constructor and then overwrites the defaults with
    /// any values present in the data.
    /// </summary>
    public BuildProfile()
    {
        SetDefaultData();
    }

    /// <summary>
    /// m_useDevelopmentParseServer and m_noLogging are not set here and keep the bool default of
    /// false. The analytics state defaults to Development even for the release profile.
    /// </summary>
    public void SetDefaultData()
    {
        m_profileName = "Release";
        m_bundleId = "com.example.potionpop.ios";
        m_bundleIdAndroid = "se.meldenix.potionpop";
        m_bypassIAPs = false;
        m_showDebugButton = false;
        m_showConsole = false;
        m_useLocalFilesOnly = false;
        m_enableTeamPlay = false;
        m_amplitudeState = AmplitudeState.Development;
        m_useAdjustSandbox = false;
        m_enableFyberLogging = false;
    }

    public enum AmplitudeState
    {
        Production,
        Development,
        Disabled,
    }

    [JsonProperty]
    public string m_profileName;

    [JsonProperty]
    public string m_bundleId;

    [JsonProperty]
    public string m_bundleIdAndroid;

    [JsonProperty]
    public bool m_bypassIAPs;

    [JsonProperty]
    public bool m_showDebugButton;

    [JsonProperty]
    public bool m_showConsole;

    [JsonProperty]
    public bool m_useLocalFilesOnly;

    [JsonProperty]
    public bool m_useDevelopmentParseServer;

    [JsonProperty]
    public bool m_enableTeamPlay;

    [JsonProperty]
    public AmplitudeState m_amplitudeState;

    [JsonProperty]
    public bool m_noLogging;

    // Adjust
    [JsonProperty]
    public bool m_useAdjustSandbox;

    [JsonProperty]
    public bool m_enableFyberLogging;
}
