/*
 * Loads the app's downloadable configuration and language data and exposes the parsed model. On
 * Start, Refresh picks a language file name from the system language and, on Android, the device
 * locale, then registers callbacks with AssetVersionCatalogue for that file and for AppData. The
 * callbacks parse JSON, push the results into the language provider or the shop, app
 * configuration, IAP, achievement and hint singletons, and set the flags that Initialised reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ZalviZo;
using Newtonsoft.Json;

public class Configuration : Singleton<Configuration> {
	#region -- MEMBER VARIABLES

	private ConfigurationModel m_model;

	#pragma warning disable 0649
	[SerializeField] private LanguageSelectionTable m_languageSelection;
	#pragma warning restore 0649

	private string m_appDataIdentifier;
	private string m_languageDataIdentifier;
	private bool m_appDataLoaded = false;
	private bool m_languageDataLoaded = false;

	#endregion

	#region -- INTERFACE

	/// <summary>
	/// True only after both callbacks have succeeded at least once.
	/// </summary>
	public bool Initialised { get { return (m_appDataLoaded && m_languageDataLoaded); } }

	/// <summary>
	/// Null while the singleton is missing or before app data first parses; other code polls this
	/// before reading config.
	/// </summary>
	public static ConfigurationModel Current {
		get {
			return (Configuration.Instance == null) ? null : Configuration.Instance.m_model;
		}
	}

	#endregion

	#region -- MONOBEHAVIOURS

	private void Start () {
		Refresh();
	}

	#endregion

	#region -- UPDATING

	private void Refresh () {
		DebugLog.Log("[ConfigurationInitialiser] Refresh");

		string localeName = null;
		// On other platforms localeName stays null and only Application.systemLanguage picks the
		// language.
		if (Application.platform == RuntimePlatform.Android)
		using (AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale")) {
			using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault")) {
				localeName = locale.Call<string>("toString");
			}
		}

		const string LANGUAGE_DATA_FILE_BASE = "LanguageData";
		string languageDataFile = LANGUAGE_DATA_FILE_BASE;
		DebugLog.Log("[ConfigurationInitialiser] Using LanguageData with Identifier: " + languageDataFile);

		// Example: a returned name such as fr gives LanguageData_fr; a null or empty name keeps
		// LanguageData and skips font setup.
		string languageName = m_languageSelection.GetLanguageFor (Application.systemLanguage, localeName);
		if (string.IsNullOrEmpty(languageName) == false) {
			languageDataFile = languageDataFile + "_" + languageName;
			FontSelectionSwitch.Instance.SetUp (languageName);
		}

		// Registers only when the file name changed; on the first run the unregister call receives
		// the still-null old identifier.
		if (string.IsNullOrEmpty(m_languageDataIdentifier) || m_languageDataIdentifier.CompareTo(languageDataFile) != 0) {
			AssetVersionCatalogue.Instance.UnregisterCallbacksForAsset(m_languageDataIdentifier);
			AssetVersionCatalogue.Instance.RegisterForAsset(languageDataFile, GotLanguageData);
			m_languageDataIdentifier = languageDataFile;
		}

		const string APP_DATA_FILE = "AppData";
		string appDataFile = APP_DATA_FILE;
		DebugLog.Log("[ConfigurationInitialiser] Using AppData with Identifier: " + appDataFile);

		if (string.IsNullOrEmpty(m_appDataIdentifier) || m_appDataIdentifier.CompareTo(appDataFile) != 0) {
			AssetVersionCatalogue.Instance.UnregisterCallbacksForAsset(m_appDataIdentifier);
			AssetVersionCatalogue.Instance.RegisterForAsset(appDataFile, GotAppData);
			m_appDataIdentifier = appDataFile;
		}
	}

	private bool GotLanguageData(DownloadableAsset da)
	{
		DebugLog.Log("[ConfigurationInitialiser] Got that language data: version " + da.FileVersion);

		bool loadedOK = false;
		try
		{
			string data = da.GetText();

			// Expects a map of string keys to lists of string-to-string maps; any parse or setup
			// exception lands in the catch and leaves the loaded flag as it was.
			var languageModel = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, string>>>>(data);
			ZalviZo.LanguageProvider.Instance.SetUpFromJSON(languageModel);
			m_languageDataLoaded = true;

			loadedOK = true;
		}
		catch
		{
			DebugLog.LogError("[ConfigurationInitialiser] Failed to load language!");
			loadedOK = false;
		}

		return (loadedOK);
	}

	private bool GotAppData(DownloadableAsset da)
	{
		DebugLog.Log("[ConfigurationInitialiser] Got that app data: version " + da.FileVersion);

		bool loadedOK = false;
		try
		{
			string data = da.GetText();
			// The model is assigned before the setup calls below read Configuration.Current; if
			// one of them throws, the new model stays in place while m_appDataLoaded is not set
			// here.
			m_model = JsonConvert.DeserializeObject<ConfigurationModel>(data);

			ShopDataProvider.Instance.UpdateShopItemsFromConfig(Configuration.Current.ShopItemConfig);
			AppConfiguration.Instance.LoadAppConfiguration(Configuration.Current.AppConfiguration, Configuration.Current.AppConclusions);
			// Each entry is cast to ZalviZo.IAPOfferType before IAPOffers reads the list.
			IAPOffers.Instance.SetUpFromJson(Configuration.Current.IAP.ConvertAll(ot => (ZalviZo.IAPOfferType)ot));
			AchievementsAPI.Instance.SetUpFromJson(Configuration.Current.AchievementData);
			PostGameHintProvider.Instance.UpdateHintsFromConfig(Configuration.Current.PostGameHintConfig);

			m_appDataLoaded = true;

			loadedOK = true;
		}
		catch (Exception e)
		{
			DebugLog.LogError("[ConfigurationInitialiser] Failed to load AppData! " + e);
			loadedOK = false;
		}

		return (loadedOK);
	}

	#endregion
}
