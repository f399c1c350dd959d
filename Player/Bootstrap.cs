/*
 * Builds the Bootstrap scene in code. Build makes a root that carries the game flow coordinator
 * and puts one child object per manager type under a Managers object. It then wires the managers'
 * fields to each other, to the UI camera, to the popup root and to stock assets. The wiring reads
 * managers back with Get, so every lookup must come after the loop that adds them. The helper
 * builders run last, in a fixed order. The extras builder finds the Screens and Popups objects,
 * the quit button and the tutorial character made earlier, and appends to the built-in asset list
 * set here.
 */
using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>
    /// The Bootstrap scene: the game's managers under one root that the flow coordinator keeps across loads,
    /// the UI camera, the screens and the popup root.
    /// </summary>
    public static class Bootstrap
    {
        /// <summary>The managers that live for the whole run.</summary>
        private static readonly Type[] s_managers =
        {
            typeof(BuildConfig), typeof(VersionNumber), typeof(DebugLogDelegator), typeof(AssetVersionCatalogue), typeof(AssetArbitrator),
            typeof(KillSwitchManager), typeof(Configuration), typeof(LanguageSelectionTable), typeof(LanguageProvider), typeof(FontSelectionSwitch),
            typeof(AppConfiguration), typeof(ParseConfigManager), typeof(ShopDataProvider), typeof(IAPOffers), typeof(AchievementsAPI),
            typeof(AchievementUpdater), typeof(GameCenterAPI), typeof(PostGameHintProvider), typeof(FileSystem), typeof(SaveData),
            typeof(ParseStateManager), typeof(ParseMessageManager), typeof(RemoteData), typeof(SessionData), typeof(SelectedLevel),
            typeof(AreaDataManager), typeof(FrequencyEvaluator), typeof(NewSessionDetector), typeof(DateTimeActionPerformedEvaluator),
            typeof(GameEvents), typeof(PopupRuleDisplayController), typeof(DailyRewardManager), typeof(DailyChallengeManager),
            typeof(CurrencyManager), typeof(PurchaseSequenceController), typeof(IAPCurrencyConverter), typeof(LifeGiftingManager),
            typeof(LifeRequestManager), typeof(FacebookManager), typeof(FacebookAppRequestFetcher), typeof(FacebookFriendInviter),
            typeof(UserManager), typeof(FriendData), typeof(FriendOvertakeHandler), typeof(TeamManager), typeof(TeamUpdateProfileController),
            typeof(TeamplayUnlockHandler), typeof(FindTeamMoveHandler), typeof(ShowTeamScreenController), typeof(ShowDailyChallengeScreenController),
            typeof(MessageManager), typeof(BigTextMessageHandler), typeof(PostcardMessageHandler), typeof(FacebookRealtimeUpdateMessageHandler),
            typeof(FunnyPictureManager), typeof(FunnyPictureLogoCompositer), typeof(SocialSharer), typeof(AskForReview),
            typeof(LocalNotificationScheduler), typeof(AdManager), typeof(AttributionManager), typeof(AmplitudeAnalytics), typeof(AmplitudeHTTP),
            typeof(HelpshiftBreadcrumbProvider), typeof(GooglePlayServicesManager), typeof(MusicSFXMuteSettings), typeof(SceneTransitionManager),
            typeof(CommonUtils), typeof(EffectHelper), typeof(PoolManager), typeof(DownloadedTextureCache), typeof(MenuTutorialRunner),
            typeof(DebugPanelMediator), typeof(DebugData), typeof(BootstrapSceneLoader), typeof(TotaliserManager), typeof(StencilValueHolder),
            typeof(BoardStats), typeof(UIPopupManager), typeof(InputLayerInterface), typeof(HighlightableUI), typeof(AndroidFileStorageResolver),
            typeof(AndroidPermissions), typeof(StandardFileSystem), typeof(DebugPanel), typeof(ConsoleWindow), typeof(SpitfireGameObject),
            typeof(LifeRegenController), typeof(BoostAndBonusRegenAndExpiryController), typeof(ReplenishLivesForNewUser), typeof(ParseLogOutHandler),
            typeof(ServerCreditor), typeof(DeveloperMessageHandler), typeof(ConsumeLivesReceivedMessageHandler), typeof(LifeRequestsReceivedMessageHandler),
            typeof(RequestLivesMessageHandler), typeof(InviteFaceboookFriendsMessageHandler), typeof(LikeUsOnFacebookMessageHandler),
            typeof(FollowUsOnTwitterMessageHandler), typeof(AskForReviewMessageHandler), typeof(ConnectToFacebookMessageHandler),
            typeof(FrequencyEvaluatorGameEventIncrementation), typeof(FunnyPictureReferenceSaver), typeof(GoogleAnalyticsProvider),
            typeof(KamcordInit), typeof(PauseKamcordLifetime), typeof(LoadAudioScene), typeof(ShowMinimumValidVersionPopup),
            typeof(MapTemplateLockConditionNotifications), typeof(CheckForWatchBrew), typeof(AndroidBackButtonShortcut)
        };

        /// <summary>The debug panel's elements, each drawn on its tab.</summary>
        private static readonly Type[] s_debugPanelElements =
        {
            typeof(AlwaysShowTutorialsToggle), typeof(AwardCurrencyButtons), typeof(CompleteAllAreasButton), typeof(CompleteCurrentAreaButton),
            typeof(DailyChallengeDebug), typeof(DeleteLocalDataButton), typeof(GoForwardOrBackOneLevelButtons), typeof(InvisibleDebugButtonsToggle),
            typeof(LevelsCannotBeFailedToggle), typeof(PermanentUpgradesToggle), typeof(PurchasesAreFreeToggle), typeof(ReloadDownloadableAssets),
            typeof(ResetAllAchievementsButton), typeof(SetInventoriesToZeroButtons), typeof(ShowDebugGUIToggle), typeof(UnlockAllBoostsAndCombosToggle),
            typeof(UnlockAllLevelsToggle), typeof(WinLoseCurrentLevelButtons)
        };

        /// <summary>
        /// Order matters throughout: managers first, then the camera and popup root, then field
        /// wiring, then the sub-builders that look up what the earlier steps made.
        /// </summary>
        public static void Build()
        {
            // The root is given no parent, and every other object built here hangs under it.
            GameObject root = SceneKit.Add(null, "Bootstrap", typeof(GameFlowCoordinator));
            Transform managers = SceneKit.Add(root.transform, "Managers").transform;
            foreach (Type type in s_managers)
            {
                // Each manager gets its own object named after its type, for example an object
                // called SaveData holding the SaveData component. Get later finds these by
                // component type, not by name.
                SceneKit.Add(managers, type.Name, type);
            }

            // One object carries the Unity camera and both tk2d camera components. The
            // tk2dUICamera is fetched from it again for the input layer entry below.
            tk2dCamera camera = SceneKit.Add(root.transform, "UICamera", typeof(Camera), typeof(tk2dCamera), typeof(tk2dUICamera)).GetComponent<tk2dCamera>();
            // ~(1 << MapLayer) sets every bit except the map layer's, so this camera draws all
            // layers except the one the map uses.
            camera.GetComponent<Camera>().Set("m_cullingMask", ~(1 << MapScenes.MapLayer));
            // Popups is the object handed to the popup manager as its popup root. The extras
            // builder also finds it by this name to put a tutorial lock on it.
            Transform popupRoot = SceneKit.Add(root.transform, "Popups").transform;

            // A fresh build profile with the debug button shown becomes the one BuildConfig
            // selects.
            BuildProfile profile = new BuildProfile();
            profile.m_showDebugButton = true;
            // The debug panel, its mediator and the console are siblings under Managers, so
            // BuildConfig and the mediator are given the same instances.
            Get<BuildConfig>(managers).Set("m_selectedBuildProfile", profile).Set("m_debugPanel", Get<DebugPanel>(managers))
                .Set("m_debugPanelMediator", Get<DebugPanelMediator>(managers)).Set("m_consoleWindow", Get<ConsoleWindow>(managers));
            // All the panel elements go on one DebugPanelElements object under Managers, and every
            // DebugPanelElement on that object becomes the mediator's element list.
            Get<DebugPanelMediator>(managers).Set("m_debugPanel", Get<DebugPanel>(managers)).Set("m_consoleWindow", Get<ConsoleWindow>(managers))
                .Set("m_debugPanelElements", new System.Collections.Generic.List<DebugPanelElement>(
                    SceneKit.Add(managers, "DebugPanelElements", s_debugPanelElements).GetComponents<DebugPanelElement>()));
            // The file system's provider list holds only the standard file system.
            Get<FileSystem>(managers).Set("m_providers", new FileSystemProvider[] { Get<StandardFileSystem>(managers) });
            // One material made from the shader named Stencil fills all four source slots, so they
            // share a single instance.
            Material material = new Material(Shader.Find("Stencil"));
            Get<StencilValueHolder>(managers).Set("m_sourceMaterialStencil", material).Set("m_sourceMaterialLiquid", material)
                .Set("m_sourceMaterialLiquidComplex", material).Set("m_bubbleMaterial", material);
            // These three built-in assets come first. ExtrasBuilder.AddBuiltInAssets later appends
            // more to this same array instead of replacing it.
            Get<AssetVersionCatalogue>(managers).SetItems("m_builtInAssets",
                BuiltIn("AppData"), BuiltIn("LanguageData"), BuiltIn("KillSwitchData"));
            Get<Configuration>(managers).Set("m_languageSelection", Get<LanguageSelectionTable>(managers));
            // The area data is referenced by a resource path rather than held directly.
            Get<AreaDataManager>(managers).Set("m_allAreaData", new AllAreaDataReference(null) { ResourcePath = "Areas/AllAreaData" });
            // The mute settings are given one pair of event names each for sound effects and
            // music.
            Get<MusicSFXMuteSettings>(managers).Set("m_muteSFXEvent", "MUTE_SFX").Set("m_unmuteSFXEvent", "UNMUTE_SFX")
                .Set("m_muteMusicEvent", "MUTE_MUSIC").Set("m_unmuteMusicEvent", "UNMUTE_MUSIC");
            Get<UIPopupManager>(managers).Set("m_popupRoot", popupRoot);
            Get<CommonUtils>(managers).Set("m_genericMessagePopup", Popups.Message());
            // This is a single layer camera entry: the PopupUI input layer is served by the UI
            // camera's tk2dUICamera.
            Get<InputLayerInterface>(managers).SetItems("m_layerCameras",
                new object[] { "m_layer", InputLayerInterface.InputLayer.PopupUI, "m_camera", camera.GetComponent<tk2dUICamera>() });

            // The tutorial character is built before the screens and the extras builder. The
            // extras builder finds the character under the root and reads the menu runner's
            // continue button back.
            BuildTutorialCharacter(root.transform, Get<MenuTutorialRunner>(managers));
            BuildScreens(root.transform, managers);
            RewardsBuilder.Build(root.transform, managers);
            InboxBuilder.Build(root.transform, managers);
            ExtrasBuilder.Build(root.transform, managers);
            MapLifeBuilder.Build(root.transform, managers);
            FacebookBuilder.Build(root.transform, managers);
            // FillBlanks runs after every builder, so it gets the finished hierarchy.
            SceneKit.FillBlanks(root);
        }

        /// <summary>
        /// Returns one built-in asset entry for SetItems as alternating field names and values: the
        /// text asset loaded by the identifier, the identifier itself, and version 1. For example,
        /// BuiltIn("AppData") loads AppData and records it at version 1.
        /// </summary>
        private static object[] BuiltIn(string identifier)
        {
            return new object[] { "m_asset", Resources.Load<TextAsset>(identifier), "m_identifier", identifier, "m_versionNumber", 1 };
        }

        private static T Get<T>(Transform parent) where T : Component
        {
            // Searches the parent and its children, inactive ones included, and returns the first
            // component of type T. If two objects carry the type, the earlier one in the hierarchy
            // wins; if none does, the result is null.
            return parent.GetComponentInChildren<T>(true);
        }

        /// <summary>The tutorial character with its speech bubble and continue button, hidden until a tutorial shows it.</summary>
        private static void BuildTutorialCharacter(Transform root, MenuTutorialRunner runner)
        {
            CharacterDisplayController character = SceneKit.Add<CharacterDisplayController>(root, "TutorialCharacter");
            GameObject figure = SceneKit.Add(character.transform, "Character");
            tk2dUIItem continueButton = SceneKit.Add<tk2dUIItem>(character.transform, "m_continueButton");
            figure.SetActive(false);
            continueButton.gameObject.SetActive(false);
            // The figure is both the only entry in the character list and the character root, and
            // the speech text is its child, so hiding the figure hides the text as well.
            character.Set("m_characters", new[] { figure }).Set("m_characterRoot", figure.transform)
                .Set("m_speechText", SceneKit.Add<tk2dTextMesh>(figure.transform, "m_speechText"))
                .Set("m_continueButtonHierarchy", continueButton.gameObject);
            // The menu runner shares this character and continue button.
            // ExtrasBuilder.BuildTutorials reads the button back from the runner for the board
            // tutorial.
            runner.Set("m_tutorialCharacter", character).Set("m_continueButton", continueButton);
        }

        /// <summary>The screens the screen manager switches between; the start screen shows first.</summary>
        private static void BuildScreens(Transform root, Transform managers)
        {
            Transform screens = SceneKit.Add(root, "Screens", typeof(UIScreenManager)).transform;
            // The string matches the name given to the start screen object added next.
            screens.GetComponent<UIScreenManager>().Set("m_firstScreenName", "StartScreen");

            GameObject start = SceneKit.Add(screens, "StartScreen", typeof(UIScreen), typeof(StartScreen));
            tk2dUIItem startButton = SceneKit.Add<tk2dUIItem>(start.transform, "m_startButton");
            SceneKit.Add<tk2dTextMesh>(startButton.transform, "Label").text = "Play";
            tk2dUIItem quitButton = Popups.Button(start.transform, "QuitButton", "Quit");
            // QuitGameButton sits on the quit button's own object. Its text keys are set later by
            // ExtrasBuilder, which finds it under the root, so this must be built before that
            // runs.
            quitButton.gameObject.AddComponent<QuitGameButton>().Set("m_uiItem", quitButton);
            // Play and Quit are the buttons the start screen shows, and the start screen's daily
            // reward popup is built here too.
            start.GetComponent<StartScreen>().Set("m_startButton", startButton)
                .Set("m_startButtonsToShow", new[] { startButton.gameObject, quitButton.gameObject })
                .Set("m_dailyRewardPopup", Popups.DailyReward());

            // The map screen, the game screen and the shop are filled by their own builders, each
            // given the managers to wire into.
            MapScenes.BuildHud(SceneKit.Add(screens, "MapScreen", typeof(UIScreen)).transform, managers);
            GameScreenBuilder.Build(SceneKit.Add(screens, "GameScreen", typeof(GameScreen)).transform, managers);
            ShopBuilder.Build(screens, managers);
        }
    }
}
