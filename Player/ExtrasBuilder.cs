/*
 * Builds and wires the Bootstrap scene's secondary features. These are the tutorial finger,
 * overlay and locks; the Russian language entry and Cyrillic font swap; the postcard camera and
 * popup; the review and push notification popups; the ad provider; and the analytics components.
 * Build runs after Bootstrap has made the managers, screens, popup root and tutorial character,
 * because it finds them by name or component and appends to their fields. BuildHud,
 * AddToSettingsPopup and InGameSettingsPopup are separate entry points for the map screen, the
 * map's settings popup and the game screen. Popups share one game font asset, and each gets a
 * component that switches its texts to the language's font.
 */
using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>Settings, tutorials, postcards, the review prompt, notifications, ads and analytics: their objects and popups.</summary>
    public static class ExtrasBuilder
    {
        /// <summary>The layer that only the postcard's camera views.</summary>
        private const int PostcardLayer = 9;

        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
            BuildTutorials(root, managers);
            BuildLanguageAndFonts(managers);
            BuildPostcards(root, managers);

            // This popup is registered under a resource path rather than held by a manager field.
            Resources.Register("Popups/PushNotificationPopup", PushNotificationPopup());
            // The quit button is found anywhere under the root, inactive included, so BuildScreens
            // must have made it first. These values are text keys for its confirm dialog, not the
            // texts themselves.
            root.GetComponentInChildren<QuitGameButton>(true).Set("m_titleNamedTextKey", "quit_game_title").Set("m_bodyNamedTextKey", "quit_game_body")
                .Set("m_confirmButtonNamedTextKey", "quit_game_confirm").Set("m_cancelButtonNamedTextKey", "quit_game_cancel");
            Get<AskForReview>(managers).Set("m_askPopup", AskForReviewPopup());
            Get<AskForReviewMessageHandler>(managers).Set("m_messagePrefab", ReviewMessage());
            // These are text keys for the notification sent when lives are full.
            Get<LifeRegenController>(managers).Set("m_notificationTitle", "notification_lives_full_title")
                .Set("m_notificationBody", "notification_lives_full_body");

            // The ad provider is added as its own object under Managers and is the only entry in
            // the ad manager's provider list.
            FyberManager fyber = SceneKit.Add<FyberManager>(managers, "FyberManager").Set("m_providerName", "Fyber");
            Get<AdManager>(managers).Set("m_providers", new System.Collections.Generic.List<AdProvider> { fyber });

            // The six colours are loaded as piece types from PieceTypes/<name>, such as
            // PieceTypes/RedPiece, and passed to the analytics as its harvestable list in this
            // order.
            string[] colours = { "RedPiece", "OrangePiece", "YellowPiece", "GreenPiece", "BluePiece", "PurplePiece" };
            Get<AmplitudeAnalytics>(managers).Set("m_developmentApp", "development-app")
                .Set("m_advBridge", SceneKit.Add<AmplitudeVelroNoBridge>(managers, "AmplitudeVelroNoBridge"))
                .Set("m_harvestables", colours.Select(c => new HarvestableReference(Resources.Load<PieceType>("PieceTypes/" + c))).ToList());
            GoogleAnalyticsProvider googleAnalytics = Get<GoogleAnalyticsProvider>(managers);
            // The analytics component goes on the provider's own object, and the provider keeps a
            // reference to it.
            googleAnalytics.Set("m_googleAnalytics", googleAnalytics.gameObject.AddComponent<GoogleAnalyticsV3>());
        }

        /// <summary>What the map screen shows for these jobs: the postcard button, while a postcard waits to be sent.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
            // One popup instance is shared: the message handler and the map button both get this
            // same object.
            GameObject postcardPopup = PostcardPopup();
            Get<PostcardMessageHandler>(managers).Set("m_postcardPopup", postcardPopup);
            GameObject postcard = SceneKit.Add(mapScreen, "Postcard", typeof(FunnyPictureToaster));
            tk2dUIItem button = Popups.Button(postcard.transform, "PostcardButton", "Postcard");
            button.gameObject.AddComponent<MessageButtonController>().Set("m_uiItem", button).Set("m_popup", postcardPopup);
            // The toaster is given the button's object, not the button component.
            postcard.GetComponent<FunnyPictureToaster>().Set("m_buttonGameObject", button.gameObject);
        }

        /// <summary>What the map's settings popup lacks: email support, the toggles' states and the language's font.</summary>
        public static void AddToSettingsPopup(Transform popup)
        {
            // The support section goes in before the toggle loop and the font pass, so its texts
            // get the game font too.
            EmailSupportButtonController support = SceneKit.Add<EmailSupportButtonController>(popup, "Support");
            support.Set("m_titleText", ShopBuilder.Text(support.transform, "Title", "Need help?"))
                .Set("m_faqButton", Popups.Button(support.transform, "SupportButton", "Email Support"));
            // Every toggle already in the popup, inactive ones included, gets on and off text
            // states.
            foreach (tk2dUIToggleButton toggle in popup.GetComponentsInChildren<tk2dUIToggleButton>(true))
            {
                ToggleStates(toggle);
            }
            // The font pass runs last so it covers every text added above.
            UseGameFont(popup);
        }

        /// <summary>The game screen's settings: music, sound and hints, quitting the level (back to the map), and resume.</summary>
        public static GameObject InGameSettingsPopup()
        {
            return Popups.Make(typeof(InGameSettingsPopup), go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Title", "Paused");
                // MuteToggle's third argument picks music (true) or sound effects (false) for each
                // controller.
                go.GetComponent<InGameSettingsPopup>().Set("m_musicToggle", MuteToggle(t, "Music", true)).Set("m_sfxToggle", MuteToggle(t, "Sound", false))
                    .Set("m_hintToggle", HintsToggle(t)).Set("m_giveUpButton", Popups.Button(t, "GiveUpButton", "Quit Level"));
                // Resume is the only dismiss button; Quit Level is handed to the popup separately
                // as its give-up button.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Resume") });
                UseGameFont(go.transform);
            });
        }

        private static T Get<T>(Transform parent) where T : Component
        {
            // Returns the first T under the parent, inactive objects included, or null if there is
            // none.
            return parent.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// The finger that points at what to press, the overlay shown while a tutorial runs, the locks on the
        /// screens' and popups' buttons, and the board tutorial's runner.
        /// </summary>
        private static void BuildTutorials(Transform root, Transform managers)
        {
            // The finger is offset by 20 on x and -20 on y, and it starts inactive, like the
            // overlay.
            FingerPointer finger = SceneKit.Add<FingerPointer>(root, "TutorialFinger").Set("m_offset", new Vector3(20f, -20f, 0f));
            ShopBuilder.Text(finger.transform, "Finger", "(finger)");
            finger.gameObject.SetActive(false);
            GameObject overlay = SceneKit.Add(root, "TutorialOverlay");
            overlay.SetActive(false);
            // root.Find needs the Screens and Popups children that Bootstrap makes, and one lock
            // goes on each of them.
            TutorialUILockController[] locks =
            {
                root.Find("Screens").gameObject.AddComponent<TutorialUILockController>(),
                root.Find("Popups").gameObject.AddComponent<TutorialUILockController>()
            };
            Get<MenuTutorialRunner>(managers).Set("m_uiFingerPointer", finger).Set("m_lockController", locks).Set("m_tutorialsEnabledHierarchy", overlay);

            CharacterDisplayController character = root.GetComponentInChildren<CharacterDisplayController>(true);
            // The board tutorial runner reuses the character made by Bootstrap and the continue
            // button read back from the menu runner, so both runners drive the same objects. Its
            // board is read from the coordinator's m_gameBoard field.
            SceneKit.Add<BoardTutorialRunner>(managers, "BoardTutorialRunner")
                .Set("m_board", SceneKit.Get<GameBoard>(root.GetComponent<GameFlowCoordinator>(), "m_gameBoard"))
                .Set("m_tutorialCharacter", character).Set("m_continueButton", SceneKit.Get<tk2dUIItem>(Get<MenuTutorialRunner>(managers), "m_continueButton"));
        }

        /// <summary>
        /// The languages with their own data (chosen by the device's language), the Russian data built in, and the
        /// font that replaces the game's font for Cyrillic text.
        /// </summary>
        private static void BuildLanguageAndFonts(Transform managers)
        {
            // The single entry maps the device's Russian system language to the ru data, with an
            // empty locale prefix.
            Get<LanguageSelectionTable>(managers).SetItems("m_entries",
                new object[] { "m_systemLanguage", SystemLanguage.Russian, "m_localePrefix", "", "m_languageName", "ru" });
            tk2dFontData cyrillic = SceneKit.Prefab("CyrillicFont", null, typeof(tk2dFontData)).GetComponent<tk2dFontData>();
            // For ru, text in the game font switches to the Cyrillic font at 0.9 scale.
            Get<FontSelectionSwitch>(managers).SetItems("m_fontSubstitution",
                new object[] { "m_languageIdentifier", "ru", "m_sourceFont", GameFont(), "m_replacementFont", cyrillic, "m_replacementFontScale", 0.9f });
            // These two identifiers are appended after Bootstrap's three built-in assets.
            AddBuiltInAssets(Get<AssetVersionCatalogue>(managers), "LanguageData_ru", "FunnyPicture");
        }

        /// <summary>The game's font, one asset that the texts share.</summary>
        private static tk2dFontData GameFont()
        {
            // The first call creates and registers the font, and later calls load that same
            // object, so every text shares one asset.
            GameObject font = Resources.Load<GameObject>("Fonts/GameFont");
            if (font == null)
            {
                font = SceneKit.Prefab("GameFont", null, typeof(tk2dFontData));
                Resources.Register("Fonts/GameFont", font);
            }
            return font.GetComponent<tk2dFontData>();
        }

        /// <summary>A popup's texts in the game's font, switched to the language's font when the popup appears.</summary>
        private static void UseGameFont(Transform popup)
        {
            foreach (tk2dTextMesh text in popup.GetComponentsInChildren<tk2dTextMesh>(true))
            {
                text.font = GameFont();
            }
            // AutoSwitchFont covers the children, so texts nested in buttons switch too.
            popup.gameObject.AddComponent<AutoSwitchFont>().Set("m_includeChildren", true);
        }

        private static void AddBuiltInAssets(AssetVersionCatalogue catalogue, params string[] identifiers)
        {
            // The existing array is read back and extended with the old entries first, so
            // Bootstrap's three plus these two give five. Each new entry loads its text asset by
            // identifier at version 1.
            AssetVersionCatalogue.BuiltInAsset[] builtIn = SceneKit.Get<AssetVersionCatalogue.BuiltInAsset[]>(catalogue, "m_builtInAssets");
            catalogue.Set("m_builtInAssets", builtIn.Concat(identifiers.Select(id => new AssetVersionCatalogue.BuiltInAsset
            {
                m_asset = Resources.Load<TextAsset>(id), m_identifier = id, m_versionNumber = 1
            })).ToArray());
        }

        /// <summary>
        /// The postcard: a camera that renders the funny picture under the game's logo into a texture for sharing,
        /// the sharer's native component, and the postcard's inbox message (its popup comes with the map's button).
        /// </summary>
        private static void BuildPostcards(Transform root, Transform managers)
        {
            GameObject compositer = SceneKit.Add(root, "PostcardCompositer");
            // The camera renders into a 512 by 512 texture with a 24-bit depth buffer and sees
            // only the postcard layer.
            Camera camera = SceneKit.Add<Camera>(compositer.transform, "PostcardCamera")
                .Set("m_targetTexture", new RenderTexture(512, 512, 24)).Set("m_cullingMask", 1 << PostcardLayer);
            // A disabled camera doesn't render on its own each frame.
            camera.enabled = false;
            FunnyPictureDisplayer displayer = SceneKit.Add<FunnyPictureDisplayer>(compositer.transform, "Picture")
                .Set("m_funnyPictureRenderer", SceneKit.Add<MeshRenderer>(compositer.transform, "PictureQuad")).Set("m_imageSize", 400f);
            MeshRenderer logo = SceneKit.Add<MeshRenderer>(compositer.transform, "Logo");
            // The layer pass runs after every child has been added. An object added later would
            // keep its own layer and be missed by the camera.
            foreach (Transform t in compositer.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = PostcardLayer;
            }
            Get<FunnyPictureLogoCompositer>(managers).Set("m_camera", camera).Set("m_meshRenderer", logo).Set("m_displayer", displayer);
            Get<SocialSharer>(managers).Set("m_diffusionPrefab", SceneKit.Prefab("Diffusion", null, typeof(Diffusion)).GetComponent<Diffusion>());

            // The handler is given 10 as its refresh interval and the inbox message prefab for
            // postcards.
            Get<PostcardMessageHandler>(managers).Set("m_secondsToRefresh", 10f)
                .Set("m_postcardMessagePrefab", InboxMessage("PostcardMessage", "A postcard has arrived! Send it to your friends.", "Open"));
        }

        /// <summary>The funny picture with a caption to type, the gems that sharing earns, and the share buttons.</summary>
        private static GameObject PostcardPopup()
        {
            return Popups.Make(typeof(FunnyPicturePostcardPopup), go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Title", "Your Postcard");
                SceneKit.Add<FunnyPictureDisplayer>(t, "Picture").Set("m_funnyPictureRenderer", SceneKit.Add<MeshRenderer>(t, "PictureQuad"));
                tk2dUITextInput caption = SceneKit.Add<tk2dUITextInput>(t, "Caption");
                caption.Set("m_inputLabel", ShopBuilder.Text(caption.transform, "Label"));
                // There are three groups: share buttons alone, share and native buttons together,
                // and the Sharing... label. The popup is given each group as a whole.
                GameObject facebookOnly = SceneKit.Add(t, "FacebookOnly");
                GameObject facebookAndNative = SceneKit.Add(t, "FacebookAndNative");
                GameObject sharing = SceneKit.Add(t, "Sharing");
                ShopBuilder.Text(sharing.transform, "Label", "Sharing...");
                // One share button from each group goes into a single array, and the native button
                // sits only in the combined group. The strings below are text and configuration
                // keys, not display text.
                go.GetComponent<FunnyPicturePostcardPopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_facebookOnlyShareButtons", new[]
                    {
                        Popups.Button(facebookOnly.transform, "FacebookShareButton", "Share on Facebook"),
                        Popups.Button(facebookAndNative.transform, "FacebookShareButton", "Facebook")
                    })
                    .Set("m_nativeShareButton", Popups.Button(facebookAndNative.transform, "ShareButton", "Share"))
                    .Set("m_textInput", caption).Set("m_costDisplayer", ShopBuilder.CostLabel(t, "Reward"))
                    .Set("m_emptyDisplayText", "postcard_caption_hint").Set("m_hardCurrencyConfigurationKey", "FUNNY_PICTURE_SHARE_REWARD_GEMS")
                    .Set("m_facebookShareOnlyHierarchy", facebookOnly).Set("m_facebookAndNativeShareHieararchy", facebookAndNative)
                    .Set("m_waitingSpinnerHierarchy", sharing)
                    .Set("m_postFailPopupTitleText", "postcard_share_failed_title").Set("m_postFailPopupBodyText", "postcard_share_failed_body")
                    .Set("m_postFailPopupTryAgainText", "postcard_share_try_again").Set("m_postFailPopupCancelText", "postcard_share_cancel")
                    .Set("m_postSuccessPopupTitleText", "postcard_shared_title").Set("m_postSuccessPopupBodyText", "postcard_shared_body")
                    .Set("m_postSuccessPopupDismissText", "postcard_shared_ok");
                // Close is the popup's only dismiss button.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
                UseGameFont(go.transform);
            });
        }

        /// <summary>An inbox message: its text and the button that takes it up.</summary>
        private static GameObject InboxMessage(string name, string text, string acceptLabel, System.Action<GameObject> build = null)
        {
            // The optional build callback runs after the Message component and accept button
            // exist, so it can find them on the object.
            return SceneKit.Prefab(name, go =>
            {
                ShopBuilder.Text(go.transform, "Body", text);
                go.AddComponent<Message>().Set("m_acceptButtonUiItem", Popups.Button(go.transform, "AcceptButton", acceptLabel));
                build?.Invoke(go);
            });
        }

        /// <summary>The inbox message that asks for a review: rate now, or later.</summary>
        private static GameObject ReviewMessage()
        {
            // The Later button's helper is given the Message that InboxMessage already put on the
            // same object.
            return InboxMessage("ReviewMessage", "Enjoying the game? Tell others with a review!", "Rate", go =>
                go.AddComponent<RateGameDismissMessageHelper>().Set("m_uiItem", Popups.Button(go.transform, "LaterButton", "Later"))
                    .Set("m_message", go.GetComponent<Message>()));
        }

        /// <summary>The review popup: its question, closed with a button.</summary>
        private static GameObject AskForReviewPopup()
        {
            // Unlike the other popups, this one is made with SceneKit.Prefab and an explicit
            // UIPopUp, and its texts are not switched to the game font.
            return SceneKit.Prefab("AskForReviewPopup", go =>
            {
                ShopBuilder.Text(go.transform, "Title", "Enjoying the game?");
                ShopBuilder.Text(go.transform, "Body", "Tell others what you think with a review in the store.");
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "CloseButton", "Not Now") });
            }, typeof(UIPopUp));
        }

        /// <summary>The request to send notifications; the popup rule that shows it fills in its text.</summary>
        private static GameObject PushNotificationPopup()
        {
            return Popups.Make(typeof(PushNotificationPopup), go =>
            {
                ShopBuilder.Text(go.transform, "Title", "Notifications");
                tk2dTextMesh body = ShopBuilder.Text(go.transform, "Body");
                // The same body text is given to both the popup and the popup rule displayer.
                go.GetComponent<PushNotificationPopup>().Set("m_bodyTextMesh", body)
                    .Set("m_acceptButton", Popups.Button(go.transform, "AcceptButton", "Yes Please"))
                    .Set("m_declineButton", Popups.Button(go.transform, "DeclineButton", "No Thanks"));
                go.AddComponent<PopupRuleDisplayer>().Set("m_optionalTextMesh", body);
                UseGameFont(go.transform);
            });
        }

        private static tk2dUIToggleButton MuteToggle(Transform parent, string name, bool music)
        {
            // The controller's object holds the toggle as a child named after it, so Music holds
            // MusicToggle, labelled Music.
            MusicToggleButtonController controller = SceneKit.Add<MusicToggleButtonController>(parent, name);
            tk2dUIToggleButton toggle = Toggle(controller.transform, name + "Toggle", name);
            controller.Set("m_music", music).Set("m_toggle", toggle);
            return toggle;
        }

        private static tk2dUIToggleButton HintsToggle(Transform parent)
        {
            HintsToggleButtonController controller = SceneKit.Add<HintsToggleButtonController>(parent, "Hints");
            tk2dUIToggleButton toggle = Toggle(controller.transform, "HintsToggle", "Hints");
            controller.Set("m_toggle", toggle);
            return toggle;
        }

        private static tk2dUIToggleButton Toggle(Transform parent, string name, string label)
        {
            tk2dUIItem item = Popups.Button(parent, name, label);
            // The toggle sits on the button's own object and uses that button as its UI item.
            tk2dUIToggleButton toggle = item.gameObject.AddComponent<tk2dUIToggleButton>().Set("m_uiItem", item);
            ToggleStates(toggle);
            return toggle;
        }

        /// <summary>What a toggle shows in each state.</summary>
        private static void ToggleStates(tk2dUIToggleButton toggle)
        {
            // On and off are child texts reading "on" and "off". Each call adds a new pair.
            toggle.Set("m_onStateObject", ShopBuilder.Text(toggle.transform, "On", "on").gameObject)
                .Set("m_offStateObject", ShopBuilder.Text(toggle.transform, "Off", "off").gameObject);
        }
    }
}
