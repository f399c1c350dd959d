/*
 * Wires the Facebook, friends, profile and save-choice UI of the Bootstrap scene into manager
 * components and builds the prefabs those components spawn. Build fills fields on managers found
 * anywhere under the managers transform. The Add and Hud methods add objects under a given screen
 * or popup, and FriendMapDisplay returns a prefab for the map. Almost all wiring goes through Set,
 * which fills the field named by its string and returns the same component, so calls chain and
 * renaming a component field means changing the matching string here. Private builders create item
 * prefabs before the prefab that points at them.
 */
using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>Facebook and friends, the profile, and the save data's local-or-remote choice: their buttons, screens and popups.</summary>
    public static class FacebookBuilder
    {
        /// <summary>How many shared avatars the player can choose from.</summary>
        private const int AvatarCount = 8;

        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
            // SaveData receives the device-or-Facebook choice popup built by SaveDataChoicePopup
            // as its m_choicePopup.
            Get<SaveData>(managers).Set("m_choicePopup", SaveDataChoicePopup());
            // Range(0, AvatarCount) yields the indexes 0 to 7, and each one becomes its own blank
            // 64 by 64 Texture2D, so RemoteData gets an array of exactly AvatarCount textures.
            Get<RemoteData>(managers).Set("m_avatarTextures", Enumerable.Range(0, AvatarCount).Select(i => new Texture2D(64, 64)).ToArray());
            Get<TeamManager>(managers).Set("m_avatarSelectPopup", AvatarSelectionPopup());

            // The inviter gets two prefabs and a set of snake_case ids, one pair for the
            // single-friend confirmation and one for the several-friends confirmation. Unlike the
            // English labels used on buttons in this file, these are passed as ids.
            Get<FacebookFriendInviter>(managers).Set("m_invitableFriendsPopupPrefab", InvitableFriendsPopup())
                .Set("m_acknowledgeInvitedFriendsPopup", AcknowledgeInvitedFriendsPopup())
                .Set("m_appRequestTitle", "invite_request_title").Set("m_appRequestMessage", "invite_request_message")
                .Set("m_confirmInvitedSingleFriendTitleText", "invited_one_title").Set("m_confirmInvitedSingleFriendBodyText", "invited_one_body")
                .Set("m_confirmInvitedMultipleFriendsTitleText", "invited_many_title").Set("m_confirmInvitedMultipleFriendsBodyText", "invited_many_body")
                .Set("m_confirmInvitedButtonText", "invited_ok");
            // The overtake handler gets its popup prefab and the id of its push message.
            Get<FriendOvertakeHandler>(managers).Set("m_overtakenFriendsPopup", FriendOvertakePopup())
                .Set("m_pushNotificationNamedText", "overtake_push");
            // Only the acknowledgement here is a popup with literal text; the dialog title and
            // message are ids like the others.
            Get<LifeRequestManager>(managers).Set("m_requestDialogTitleNamedText", "lives_request_title")
                .Set("m_requestDialogMessageNamedText", "lives_request_message")
                .Set("m_acknowledgeLivesSentPopup", Popups.Notice("LivesSentPopup", "Lives sent! Your friends will thank you."));
            // The gifting manager gets only ids: a push message and the app request's title and
            // message.
            Get<LifeGiftingManager>(managers).Set("m_pushMessage", "lives_gift_push").Set("m_appRequestTitle", "lives_gift_title")
                .Set("m_appRequestMessage", "lives_gift_message");
        }

        /// <summary>What the map screen shows for these jobs: the connect button, while the player is not on Facebook.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
            // ShowFacebookPopupButtonController sits on the Facebook object, and the button lives
            // under the ConnectHierarchy child, which is handed over as m_hierarchy.
            GameObject facebook = SceneKit.Add(mapScreen, "Facebook", typeof(ShowFacebookPopupButtonController));
            GameObject connect = SceneKit.Add(facebook.transform, "ConnectHierarchy");
            // The connect popup prefab is built fresh for each BuildHud call, so each map screen
            // gets its own copy.
            facebook.GetComponent<ShowFacebookPopupButtonController>().Set("m_hierarchy", connect)
                .Set("m_uiItem", Popups.Button(connect.transform, "ConnectButton", "Connect")).Set("m_facebookPopupPrefab", ConnectPopup());
        }

        /// <summary>The settings' Facebook part: connect while logged out, the player's name and log out once logged in.</summary>
        public static void AddToSettingsPopup(Transform popup)
        {
            // The login button and the state selector share one object, and the three state
            // hierarchies below are its children.
            GameObject facebook = SceneKit.Add(popup, "Facebook", typeof(FacebookLoginButton), typeof(LogInStateHierarchySelector));
            GameObject loggedOut = SceneKit.Add(facebook.transform, "LoggedOut");
            GameObject loggingIn = SceneKit.Add(facebook.transform, "LoggingIn");
            // Only the LoggingIn state carries a fixed text; the other two are filled by their own
            // components.
            ShopBuilder.Text(loggingIn.transform, "Text", "Connecting...");
            GameObject loggedIn = SceneKit.Add(facebook.transform, "LoggedIn");
            // The name label reads the local player's value, and its text mesh is a sibling added
            // directly under LoggedIn.
            SceneKit.Add<PlayerNameLabel>(loggedIn.transform, "PlayerName").Set("m_useLocalPlayerValue", true)
                .Set("m_playerNameLabel", ShopBuilder.Text(loggedIn.transform, "Name"));
            // DontDismiss keeps the settings popup open after logging in or out. ConnectPopup
            // below uses DismissAfterDone instead.
            facebook.GetComponent<FacebookLoginButton>().Set("m_dismissMethod", FacebookLoginButton.DismissMethod.DontDismiss)
                .Set("m_loginButton", Popups.Button(loggedOut.transform, "ConnectButton", "Connect to Facebook"))
                .Set("m_logoutButton", Popups.Button(loggedIn.transform, "LogOutButton", "Log Out"));
            // Both states have an InviteFriends object, but each has a different component:
            // InviteFriendsButton while logged out, FacebookInviteFriendsButton while logged in.
            // Only the active state's button can be pressed.
            SceneKit.Add<InviteFriendsButton>(loggedOut.transform, "InviteFriends")
                .Set("m_sendInviteButton", Popups.Button(loggedOut.transform, "InviteFriendsButton", "Invite Friends"));
            SceneKit.Add<FacebookInviteFriendsButton>(loggedIn.transform, "InviteFriends")
                .Set("m_inviteButton", Popups.Button(loggedIn.transform, "InviteFriendsButton", "Invite Friends"));
            // The selector's three fields point at the three children made above, in the order
            // logged out, logging in, logged in.
            facebook.GetComponent<LogInStateHierarchySelector>().Set("m_showIfLoggedOut", loggedOut).Set("m_showIfLoggingIn", loggingIn)
                .Set("m_showIfLoggedIn", loggedIn);
        }

        /// <summary>The pre-game popup's friends' high scores for the level.</summary>
        public static void AddToPreGamePopup(Transform popup)
        {
            // The component gets the area prefab and its own transform as the parent that spawned
            // areas go under.
            GameObject highScores = SceneKit.Add(popup, "HighScores", typeof(ShowHighScoreDisplayArea));
            highScores.GetComponent<ShowHighScoreDisplayArea>().Set("m_highScoreDisplayPrefab", HighScoreDisplayArea())
                .Set("m_highScoreParentTransform", highScores.transform);
        }

        /// <summary>The lives popup's ask-friends button.</summary>
        public static void AddToLivesPopup(Transform popup)
        {
            // The button is made under the AskFriends object itself and stored as its m_uiItem.
            AskFriendsForLivesButton ask = SceneKit.Add<AskFriendsForLivesButton>(popup, "AskFriends");
            ask.Set("m_uiItem", Popups.Button(ask.transform, "AskFriendsButton", "Ask Friends"));
        }

        /// <summary>The pictures of the friends who are on a level, shown by its node on the map; a tap opens or closes them.</summary>
        public static GameObject FriendMapDisplay()
        {
            // The root object carries tk2dUIItem, a Collider and FriendMapDisplay before the
            // lambda runs, which is why the lambda can GetComponent them.
            return SceneKit.Prefab("FriendMapDisplay", go =>
            {
                // Range(1, 3) yields 1, 2 and 3, giving Friend1 to Friend3. Each is a
                // FriendProfileImage whose Picture child mesh renderer is both its only renderer
                // and the one driven by the texture quad controller.
                GameObject[] pictures = Enumerable.Range(1, 3).Select(i =>
                {
                    GameObject picture = SceneKit.Add(go.transform, "Friend" + i, typeof(FriendProfileImage));
                    MeshRenderer quad = SceneKit.Add<MeshRenderer>(picture.transform, "Picture");
                    picture.GetComponent<FriendProfileImage>().Set("m_renderers", new Renderer[] { quad })
                        .Set("m_facebookTextureQuadController", quad.gameObject.AddComponent<FacebookTextureQuadController>().Set("m_renderer", quad));
                    return picture;
                }).ToArray();
                // The two clips are 0.3 seconds each and are named for expanding and collapsing.
                // They are registered on a new Animation that does not play on its own.
                AnimationClip[] clips =
                {
                    new AnimationClip { name = "MapMultiPlayerMarker_Expand", length = 0.3f },
                    new AnimationClip { name = "MapMultiPlayerMarker_Collapse", length = 0.3f }
                };
                // The tap item is the tk2dUIItem on the root, so the root's collider is the area
                // that is tapped.
                go.GetComponent<FriendMapDisplay>().Set("m_friendImageObjects", pictures).Set("m_uiItem", go.GetComponent<tk2dUIItem>())
                    .Set("m_animation", go.AddComponent<Animation>().Set("m_clips", clips).Set("m_playAutomatically", false));
                // The search passes true, so it covers the root itself and any inactive children,
                // and every object of the display ends up on MapScenes.MapLayer.
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = MapScenes.MapLayer;
                }
            }, typeof(tk2dUIItem), typeof(Collider), typeof(FriendMapDisplay));
        }

        private static T Get<T>(Transform managers) where T : Component
        {
            // The search includes inactive objects and returns the first match in the hierarchy,
            // or null when no such component exists.
            return managers.GetComponentInChildren<T>(true);
        }


        /// <summary>Why to connect, with the reward for a first connection; connect logs in and closes it when done.</summary>
        private static GameObject ConnectPopup()
        {
            // The popup carries UIPopUp, the reward display, the state selection and the login
            // button on its root, which is how the lambda finds them.
            return SceneKit.Prefab("ConnectToFacebookPopup", go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Text", "Connect to Facebook to play with your friends and keep your progress safe!");
                // The Reward object holds the label and the amount, and it is handed to the reward
                // display as the hierarchy it controls.
                GameObject reward = SceneKit.Add(t, "Reward");
                ShopBuilder.Text(reward.transform, "Label", "Connect for the first time and get:");
                go.GetComponent<ConnectToFacebookRewardDisplay>().Set("m_rewardHierarchy", reward)
                    .Set("m_rewardDisplay", ShopBuilder.CostLabel(reward.transform, "Amount"));
                GameObject connecting = SceneKit.Add(t, "Connecting");
                ShopBuilder.Text(connecting.transform, "Text", "Connecting...");
                GameObject connected = SceneKit.Add(t, "Connected");
                ShopBuilder.Text(connected.transform, "Text", "You are connected.");
                tk2dUIItem connect = Popups.Button(t, "ConnectButton", "Connect");
                // In the logged-out state the connect button itself is shown, not a wrapping
                // hierarchy. Connecting and Connected are whole objects with text.
                go.GetComponent<FacebookStateSelection>().Set("m_showIfLoggedOut", connect.gameObject).Set("m_showIfLoggingIn", connecting)
                    .Set("m_showIfLoggedIn", connected);
                // DismissAfterDone closes this popup once login finishes. The log-out button sits
                // inside Connected, so it shows only when logged in.
                go.GetComponent<FacebookLoginButton>().Set("m_dismissMethod", FacebookLoginButton.DismissMethod.DismissAfterDone)
                    .Set("m_loginButton", connect).Set("m_logoutButton", Popups.Button(connected.transform, "LogOutButton", "Log Out"));
                // Only Not Now is a dismiss button; connecting closes the popup through the login
                // button's own dismissal instead.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "NotNowButton", "Not Now") });
            }, typeof(UIPopUp), typeof(ConnectToFacebookRewardDisplay), typeof(FacebookStateSelection), typeof(FacebookLoginButton));
        }

        /// <summary>The friends' best scores on the level (connect to see them), best first.</summary>
        private static GameObject HighScoreDisplayArea()
        {
            // The item prefab is built first, because the area prefab below stores it as
            // m_highScoreItemPrefab for spawning rows.
            GameObject item = SceneKit.Prefab("HighScoreItem", go =>
            {
                // The picture's texture controller is stored in a field named for a sprite
                // controller, but it is a FacebookTextureQuadController on the Picture mesh
                // renderer.
                MeshRenderer picture = SceneKit.Add<MeshRenderer>(go.transform, "Picture");
                go.GetComponent<HighScoreDisplayItem>().Set("m_rankText", ShopBuilder.Text(go.transform, "Rank"))
                    .Set("m_nameText", ShopBuilder.Text(go.transform, "Name")).Set("m_scoreText", ShopBuilder.Text(go.transform, "Score"))
                    .Set("m_facebookTextureSpriteController", picture.gameObject.AddComponent<FacebookTextureQuadController>().Set("m_renderer", picture));
            }, typeof(HighScoreDisplayItem));
            return SceneKit.Prefab("HighScoreDisplayArea", go =>
            {
                Transform t = go.transform;
                GameObject loggedIn = SceneKit.Add(t, "LoggedIn");
                // Scores carries the LayoutGrid and is also the scroll area's content container,
                // so rows laid out by the grid scroll together.
                GameObject scores = SceneKit.Add(loggedIn.transform, "Scores", typeof(LayoutGrid));
                GameObject loggedOut = SceneKit.Add(t, "LoggedOut");
                ShopBuilder.Text(loggedOut.transform, "Text", "Connect to Facebook to see your friends' scores!");
                // LoggedIn, LoggedOut and Maintenance are three siblings handed to
                // HighScoreDisplayArea as the states it chooses between.
                GameObject maintenance = SceneKit.Add(t, "Maintenance");
                ShopBuilder.Text(maintenance.transform, "Text", "Scores are not available right now.");
                go.GetComponent<HighScoreDisplayArea>().Set("m_loggedIn", loggedIn).Set("m_loggedOut", loggedOut).Set("m_maintainanaceDisplay", maintenance)
                    .Set("m_highScoreItemPrefab", item).Set("m_layoutGrid", scores.GetComponent<LayoutGrid>())
                    .Set("m_scrollArea", SceneKit.Add<tk2dUIScrollableArea>(loggedIn.transform, "ScrollArea").Set("m_contentContainer", scores));
            }, typeof(HighScoreDisplayArea));
        }

        /// <summary>Both sets of save data side by side (level, gems, beans): tick one and accept it.</summary>
        private static GameObject SaveDataChoicePopup()
        {
            // Popups.Make gives the popup a UIPopUp alongside SaveDataChoiceControl, and the
            // control keeps a reference to it as m_popup.
            return Popups.Make(typeof(SaveDataChoiceControl), go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Title", "Which progress do you want to keep?");
                tk2dUIItem device = Popups.Button(t, "DeviceButton", "This Device");
                tk2dUIItem cloud = Popups.Button(t, "CloudButton", "Facebook");
                tk2dUIItem accept = Popups.Button(t, "AcceptButton", "Keep It");
                // The accept button is passed twice, as its tk2dUIItem and as its GameObject. Each
                // side's button carries its own "(ticked)" text and its own SaveDataDisplayer.
                go.GetComponent<SaveDataChoiceControl>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_localUiItem", device).Set("m_remoteUiItem", cloud).Set("m_acceptButtonUiItem", accept).Set("m_acceptButton", accept.gameObject)
                    .Set("m_deviceTickSprite", ShopBuilder.Text(device.transform, "Tick", "(ticked)").gameObject)
                    .Set("m_remoteTickSprite", ShopBuilder.Text(cloud.transform, "Tick", "(ticked)").gameObject)
                    .Set("m_localDataDisplay", SaveDataDisplay(device.transform)).Set("m_remoteDataDisplay", SaveDataDisplay(cloud.transform));
            });
        }

        private static SaveDataDisplayer SaveDataDisplay(Transform parent)
        {
            // The level, gems and beans labels are added to the parent button, not under the Data
            // object, so they are siblings of the displayer that fills them.
            return SceneKit.Add<SaveDataDisplayer>(parent, "Data").Set("m_levelLabel", ShopBuilder.Text(parent, "Level"))
                .Set("m_hardCurrencyLabel", ShopBuilder.Text(parent, "Gems")).Set("m_softCurrencyLabel", ShopBuilder.Text(parent, "Beans"));
        }

        /// <summary>The player's Facebook picture and the shared avatars in a grid: pick one and accept.</summary>
        private static GameObject AvatarSelectionPopup()
        {
            // One option prefab is shared by every avatar the spawner makes. Each option has its
            // own tap item, picture renderer and "(selected)" marker.
            GameObject option = SceneKit.Prefab("AvatarOption", go =>
            {
                go.GetComponent<ProfileAvatarOptionController>().Set("m_uiItem", go.GetComponent<tk2dUIItem>())
                    .Set("m_renderer", SceneKit.Add<MeshRenderer>(go.transform, "Picture"))
                    .Set("m_selectedHierarchy", ShopBuilder.Text(go.transform, "Selected", "(selected)").gameObject);
            }, typeof(tk2dUIItem), typeof(Collider), typeof(ProfileAvatarOptionController));
            return Popups.Make(typeof(AvatarSelectionController), go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Title", "Choose Your Avatar");
                GameObject grid = SceneKit.Add(t, "Avatars", typeof(LayoutGrid));
                // The grid has 3 columns, so, for example, the eight shared avatars plus a
                // Facebook picture would lay out as three rows of three.
                grid.GetComponent<LayoutGrid>().Set("m_columns", 3);
                // The spawner makes options from the prefab under the grid and asks for 128-pixel
                // textures. The grid is also the scroll area's content.
                AvatarGridSpawner spawner = SceneKit.Add<AvatarGridSpawner>(t, "AvatarGrid").Set("m_avatarPrefab", option)
                    .Set("m_avatarInstanceParent", grid.transform).Set("m_textureSize", 128)
                    .Set("m_scrollArea", SceneKit.Add<tk2dUIScrollableArea>(t, "ScrollArea").Set("m_contentContainer", grid));
                // The accept button gets a MeshRenderer and a tk2dSlicedSprite added, unlike the
                // other popup buttons in this file.
                tk2dUIItem accept = Popups.Button(t, "AcceptButton", "OK");
                accept.gameObject.AddComponent<MeshRenderer>();
                accept.gameObject.AddComponent<tk2dSlicedSprite>();
                go.GetComponent<AvatarSelectionController>().Set("m_popup", go.GetComponent<UIPopUp>()).Set("m_acceptUiItem", accept)
                    .Set("m_avatarSpawner", spawner);
            });
        }

        /// <summary>The friends who can be invited, with a search, select all and send.</summary>
        private static GameObject InvitableFriendsPopup()
        {
            // The friend item prefab is built first so the popup can store it for spawning one
            // item per invitable friend.
            GameObject friend = SceneKit.Prefab("InvitableFriend", go =>
            {
                go.GetComponent<InvitableFriendItem>().Set("m_uiItem", go.GetComponent<tk2dUIItem>())
                    .Set("m_friendNameTextMesh", ShopBuilder.Text(go.transform, "Name")).Set("m_renderer", SceneKit.Add<MeshRenderer>(go.transform, "Picture"))
                    .Set("m_selectedHierarchy", ShopBuilder.Text(go.transform, "Selected", "(selected)").gameObject);
            }, typeof(tk2dUIItem), typeof(Collider), typeof(InvitableFriendItem));
            return Popups.Make(typeof(InvitableFriendsPopup), go =>
            {
                Transform t = go.transform;
                ShopBuilder.Text(t, "Title", "Invite Friends");
                GameObject loading = SceneKit.Add(t, "Loading");
                ShopBuilder.Text(loading.transform, "Text", "Loading...");
                // Friends carries the LayoutGrid and is both the scroll content and
                // m_contentTransform, the parent for spawned friend items.
                GameObject content = SceneKit.Add(t, "Friends", typeof(LayoutGrid));
                // The search field's label is a text mesh under the field itself.
                tk2dUITextInput search = SceneKit.Add<tk2dUITextInput>(t, "Search");
                search.Set("m_inputLabel", ShopBuilder.Text(search.transform, "Label"));
                tk2dUIItem selectAll = Popups.Button(t, "SelectAllButton", "Select All");
                tk2dUIItem close = Popups.Button(t, "CloseButton", "Close");
                // The popup takes at most 50 friends, set by m_numberOfFriendsLimit. Its message
                // and search hint are ids, and the message reuses the inviter's
                // invite_request_message.
                go.GetComponent<InvitableFriendsPopup>().Set("m_invitableFriendPrefab", friend).Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_scrollArea", SceneKit.Add<tk2dUIScrollableArea>(t, "ScrollArea").Set("m_contentContainer", content))
                    .Set("m_textInput", search).Set("m_loadingSpinner", loading).Set("m_contentTransform", content.transform)
                    .Set("m_selectAllItem", selectAll).Set("m_selectAllTick", ShopBuilder.Text(selectAll.transform, "Tick", "(ticked)").gameObject)
                    .Set("m_sendInviteButton", Popups.Button(t, "SendButton", "Send")).Set("m_clearSelection", Popups.Button(t, "ClearButton", "Clear"))
                    .Set("m_dismissButton", close).Set("m_numberOfFriendsLimit", 50)
                    .Set("m_message", "invite_request_message").Set("m_emptyTextSearchBar", "invite_search_hint");
                // The Close button is both the popup's own m_dismissButton and UIPopUp's only
                // dismiss button.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { close });
            });
        }

        private static GameObject AcknowledgeInvitedFriendsPopup()
        {
            // Title and body start empty, and OK is the only way out.
            return Popups.Make(typeof(AcknowledgeInvitedFriendsPopup), go =>
            {
                go.GetComponent<AcknowledgeInvitedFriendsPopup>().Set("m_titleTextMesh", ShopBuilder.Text(go.transform, "Title"))
                    .Set("m_bodyTextMesh", ShopBuilder.Text(go.transform, "Body"));
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "OkButton", "OK") });
            });
        }

        /// <summary>The friends the player has just passed on the map, with their pictures, and a button that tells them.</summary>
        private static GameObject FriendOvertakePopup()
        {
            return Popups.Make(typeof(FriendOvertakePopup), go =>
            {
                Transform t = go.transform;
                // The portrait controller sits on its own Portraits object, which also parents the
                // portraits and the MoreFriends text.
                Transform portraits = SceneKit.Add(t, "Portraits", typeof(FacebookPortraitController)).transform;
                GameObject more = SceneKit.Add(portraits, "MoreFriends");
                ShopBuilder.Text(more.transform, "Text");
                // Range(1, 3) makes Portrait1 to Portrait3 as a List in that order, stored as
                // m_profileImagesOrdered; MoreFriends is a separate object next to them.
                portraits.GetComponent<FacebookPortraitController>().Set("m_moreFriends", more)
                    .Set("m_profileImagesOrdered", Enumerable.Range(1, 3).Select(i => Portrait(portraits, "Portrait" + i)).ToList());
                // Three message ids cover one, two and more overtaken friends, in fields _1, _2
                // and _3. Tell Them is the popup's action item, and Close is its only dismiss
                // button.
                go.GetComponent<FriendOvertakePopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_overtakeMessageTextMesh", ShopBuilder.Text(t, "Message")).Set("m_fbPortraitControl", portraits.GetComponent<FacebookPortraitController>())
                    .Set("m_uiItem", Popups.Button(t, "ShareButton", "Tell Them"))
                    .Set("m_overtakeMessage_1", "overtake_one").Set("m_overtakeMessage_2", "overtake_two").Set("m_overtakeMessage_3", "overtake_many");
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
            });
        }

        private static FacebookTextureQuadController Portrait(Transform parent, string name)
        {
            // Each portrait is a bare mesh renderer whose texture controller is pointed back at
            // it.
            MeshRenderer quad = SceneKit.Add<MeshRenderer>(parent, name);
            return quad.gameObject.AddComponent<FacebookTextureQuadController>().Set("m_renderer", quad);
        }
    }
}
