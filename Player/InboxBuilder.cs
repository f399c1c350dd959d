/*
 * Builds the inbox and team-play objects of the Bootstrap scene and the map screen in code:
 * message views, popups and buttons, each wired into the components that use them through chained
 * Set calls on named fields. Build fills manager components already under the managers transform,
 * adds three new ones, and sets team play on in the current build profile. BuildHud adds the inbox
 * and team buttons to the map screen. Each inbox message view comes from MessageView, which adds
 * the Message component and a Text child before the caller's own setup runs, so that setup can
 * find those children by name. The Facebook connect popup is built once and the same object is
 * given to three users.
 */
using System;
using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The messages inbox and the teams: their buttons, screens and popups.</summary>
    public static class InboxBuilder
    {
        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
            // The server's messages: the dismissed ones are kept in the progress model; the debug timer refreshes them.
            PlayerStatusModelMessageList dismissedMessages = SceneKit.Add<PlayerStatusModelMessageList>(managers, "PlayerStatusModelMessageList");
            // The list made just above is stored on the message manager. Set returns its component
            // typed as it came in, so the end of the chain is the manager itself, and that value
            // is what RefreshMessages is pointed at next.
            ParseMessageManager parseMessages = Get<ParseMessageManager>(managers).Set("m_messageList", dismissedMessages);
            SceneKit.Add<RefreshMessages>(managers, "RefreshMessages").Set("m_messageManager", parseMessages);

            // The realtime purchase updates complete through the Facebook store, which IAPOffers holds beside the others.
            IAPOfferProvider_Facebook facebookStore = SceneKit.Add<IAPOfferProvider_Facebook>(Get<IAPOffers>(managers).transform, "Facebook");

            // An empty text with an "OK" label still gets an accept button, since MessageView
            // leaves the button out only when the label is null.
            Get<DeveloperMessageHandler>(managers).Set("m_messagePrefab", MessageView("DeveloperMessage", "", "OK"));
            Get<ServerCreditor>(managers).Set("m_messagePrefab", ServerCreditMessage());
            Get<BigTextMessageHandler>(managers).Set("m_bigTextMessagePrefab", BigTextMessage());
            // Both Sets act on the same handler: the view prefab first, then the Facebook store
            // made above.
            Get<FacebookRealtimeUpdateMessageHandler>(managers).Set("m_messagePrefab", RealtimeUpdateMessage()).Set("m_facebookIapProvider", facebookStore);
            Get<PostcardMessageHandler>(managers).Set("m_postcardMessagePrefab", MessageView("PostcardMessage", "A new postcard has arrived!", "Open"));
            Get<ConnectToFacebookMessageHandler>(managers).Set("m_facebookConnectMessagePrefab",
                MessageView("ConnectToFacebookMessage", "Connect to Facebook to keep your progress safe and play with friends!", "Connect"));
            // Received lives and life requests both come from LivesMessage. They differ only in
            // prefab name, button label, the helper type added beside the display, and the three
            // strings passed for one, two or many senders.
            Get<ConsumeLivesReceivedMessageHandler>(managers).Set("m_livesReceivedMessagePrefab", LivesMessage("LivesReceivedMessage", "Accept",
                typeof(ConsumeLivesMessageHelper), "inbox_lives_received_one", "inbox_lives_received_two", "inbox_lives_received_many"));
            Get<LifeRequestsReceivedMessageHandler>(managers).Set("m_lifeRequestsReceivedMessagePrefab", LivesMessage("LifeRequestsMessage", "Send Lives",
                typeof(GiveLivesMessageHelper), "inbox_lives_asked_one", "inbox_lives_asked_two", "inbox_lives_asked_many"));
            Get<RequestLivesMessageHandler>(managers).Set("m_askForLivesMessagePrefab", MessageView("AskForLivesMessage", "Out of lives? Ask your friends!", "Ask Friends"));
            // InviteFriendsMessage passes a null accept label, so this view has no accept button
            // and its Message is left without one.
            Get<InviteFaceboookFriendsMessageHandler>(managers).Set("m_messagePrefab", InviteFriendsMessage());
            Get<LikeUsOnFacebookMessageHandler>(managers).Set("m_messagePrefab", MessageView("LikeUsMessage", "Like us on Facebook!", "Like"));
            Get<FollowUsOnTwitterMessageHandler>(managers).Set("m_messagePrefab", MessageView("FollowUsMessage", "Follow us on Twitter!", "Follow"));
            Get<AskForReviewMessageHandler>(managers).Set("m_messagePrefab", RateGameMessage());

            // Teams: the screens the team button opens, and the tutorial that offers them after a level.
            GameObject connectPopup = ConnectToFacebookPopup();
            // The select and team screen popups are built fresh here. connectPopup is the same
            // object that is also given to FindTeamMoveHandler and OpenTeamPopup below, so all
            // three share one popup.
            Get<ShowTeamScreenController>(managers).Set("m_selectTeamPopup", SelectTeamPopup()).Set("m_teamScreenPopup", TeamScreenPopup())
                .Set("m_facebookConnectPopup", connectPopup).Set("m_connectToFacebookText", "team_connect_facebook")
                .Set("m_teamplayUnavailableTitle", "teamplay_unavailable_title").Set("m_teamplayUnavailableBody", "teamplay_unavailable_body")
                .Set("m_teamplayUnavailableButton", "teamplay_unavailable_button");
            // This handler stores the shared connect popup in a field named as a prefab. It is the
            // same object the team controller holds.
            Get<FindTeamMoveHandler>(managers).Set("m_facebookConnectPopupPrefab", connectPopup);
            // Finds the first OpenTeamPopup under root, inactive ones included, that exists when
            // Build runs. An OpenTeamPopup created after this call does not get the connect popup
            // from here.
            root.GetComponentInChildren<OpenTeamPopup>(true).Set("m_facebookConnectPopup", connectPopup);
            // The tutorial popup is built here, so each Build call makes a new one for the unlock
            // handler.
            Get<TeamplayUnlockHandler>(managers).Set("m_teamplayTutorialPopup", JoinTeamTutorialPopup());
            // The build profile has team play on: the team button shows once teams are unlocked.
            Get<BuildConfig>(managers).GetCurrentBuildProfile().m_enableTeamPlay = true;
        }

        /// <summary>What the map screen shows for these jobs.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
            // The object is created with MessageButtonController on it, and the next line reads
            // that component back to wire it.
            GameObject inbox = SceneKit.Add(mapScreen, "Inbox", typeof(MessageButtonController));
            // The inbox button is a plain Popups.Button with no sprite, unlike the teams button.
            // Each BuildHud call builds a new inbox popup.
            inbox.GetComponent<MessageButtonController>().Set("m_uiItem", Popups.Button(inbox.transform, "InboxButton", "Inbox")).Set("m_popup", InboxPopup());

            // This OpenTeamPopup gets only its button here. Its connect popup is set in Build, and
            // only if it already exists under root at that point.
            GameObject teams = SceneKit.Add(mapScreen, "Teams", typeof(OpenTeamPopup));
            // SpriteButton gives this button the sprite and mesh renderer that a plain
            // Popups.Button lacks.
            teams.GetComponent<OpenTeamPopup>().Set("m_uiItem", SpriteButton(teams.transform, "TeamsButton", "Teams"));
        }

        /// <summary>
        /// The popup that shows the team gather round's reward as its count runs up, with accept and a paid retry that
        /// opens the team game's pre-game popup again.
        /// </summary>
        public static GameObject TeamplayRewardPopup(GameObject preGameMultiplayerPopup)
        {
            // The callback reads both TeamplayRewardDisplayController and UIPopUp from go, so it
            // relies on Popups.Make having added both before it runs.
            return Popups.Make(typeof(TeamplayRewardDisplayController), go =>
            {
                Transform t = go.transform;
                GameObject details = SceneKit.Add(t, "GatherDetails", typeof(GatherTypeDetails));
                // The gather details object carries GatherTypeDetails and gets a Count text child
                // for its own count.
                details.GetComponent<GatherTypeDetails>().Set("m_countText", SceneKit.Add<tk2dTextMesh>(details.transform, "Count"));
                tk2dUIItem accept = SpriteButton(t, "AcceptButton", "Collect");
                tk2dUIItem retry = SpriteButton(t, "TryAgainButton", "Try Again");
                // The cost label is a child of the retry button, so hiding or switching off the
                // retry button also hides the cost shown on it.
                GameObject cost = SceneKit.Add(retry.transform, "Cost", typeof(CostLabelDisplayController));
                cost.GetComponent<CostLabelDisplayController>().Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(cost.transform, "Value"));
                // Both button sprites are read from the tk2dSlicedSprite that SpriteButton added.
                // A button made with plain Popups.Button would give null here.
                go.GetComponent<TeamplayRewardDisplayController>().Set("m_preGameMultiplayerPopup", preGameMultiplayerPopup)
                    .Set("m_gatherDetails", details.GetComponent<GatherTypeDetails>()).Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_acceptRewardUiItem", accept).Set("m_acceptRewardSprite", accept.GetComponent<tk2dSlicedSprite>())
                    .Set("m_tryAgainUiItem", retry).Set("m_tryAgainSprite", retry.GetComponent<tk2dSlicedSprite>())
                    .Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(t, "Reward")).Set("m_costLabel", cost.GetComponent<CostLabelDisplayController>())
                    .Set("m_incrementTime", 0.5f);
            });
        }

        /// <summary>
        /// Searches the managers object and its children, inactive ones included, and returns the
        /// first T found. If more than one exists, only that first one is wired, and none yields
        /// null.
        /// </summary>
        private static T Get<T>(Transform managers) where T : Component
        {
            return managers.GetComponentInChildren<T>(true);
        }

        /// <summary>A button with a sprite and collider on it, which its script greys out or switches off.</summary>
        private static tk2dUIItem SpriteButton(Transform parent, string name, string label)
        {
            // Popups.Button makes the clickable item with its label. The two components added next
            // are put on that same object.
            tk2dUIItem button = Popups.Button(parent, name, label);
            // The mesh renderer is added before the sliced sprite, and callers later fetch the
            // sprite from the button to grey it out.
            button.gameObject.AddComponent<MeshRenderer>();
            button.gameObject.AddComponent<tk2dSlicedSprite>();
            return button;
        }

        /// <summary>The inbox: a scrolling list of the pending messages, and close.</summary>
        private static GameObject InboxPopup()
        {
            // The types listed after the callback (UIPopUp and MessageListPopulator) must be on go
            // before the callback runs, because it fetches both.
            return SceneKit.Prefab("InboxPopup", go =>
            {
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Inbox";
                // The Messages object is both the ScrollLayout that arranges entries and the
                // content container of the scroll area below. Its transform is where the populator
                // places them.
                GameObject content = SceneKit.Add(t, "Messages", typeof(ScrollLayout));
                go.GetComponent<MessageListPopulator>().Set("m_contentPosition", content.transform).Set("m_layout", content.GetComponent<ScrollLayout>())
                    .Set("m_scrollableArea", SceneKit.Add<tk2dUIScrollableArea>(t, "ScrollArea").Set("m_contentContainer", content));
                // The only dismiss button is Close. m_dismissButtons takes an array, so a popup
                // can list several.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
            }, typeof(UIPopUp), typeof(MessageListPopulator));
        }

        /// <summary>
        /// A message in the inbox list: its text, and an accept button that consumes it (a view without one, whose own
        /// buttons act, leaves the accept button unset, which Message allows, so it is built without blanks).
        /// </summary>
        private static GameObject MessageView(string name, string text, string accept, Action<GameObject> build = null, params Type[] components)
        {
            // The order inside the view matters. Text is created first, then the optional accept
            // button, and only then the caller's build, so build can Find "Text" and
            // "AcceptButton".
            Action<GameObject> view = go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Text").text = text;
                // Only a null accept label skips the button. An empty string still builds one with
                // an empty label, which ServerCreditMessage relies on.
                if (accept != null)
                {
                    tk2dUIItem button = SpriteButton(go.transform, "AcceptButton", accept);
                    go.GetComponent<Message>().Set("m_acceptButtonUiItem", button).Set("m_acceptButtonSprite", button.GetComponent<tk2dSlicedSprite>());
                }
                build?.Invoke(go);
            };
            // Message always comes first, followed by the extra types. For example,
            // ServerCreditMessage gives {Message, ServerCreditorMessageHelper}, and no extra types
            // give {Message} alone.
            Type[] all = new[] { typeof(Message) }.Concat(components).ToArray();
            if (accept != null)
            {
                // With an accept label, the view becomes a SceneKit prefab carrying every type in
                // all.
                return SceneKit.Prefab(name, view, all);
            }
            // Without an accept label, the asset is made through EngineHost.CreateAsset. Each
            // component is added by hand before the view runs, so build still finds its helper.
            return EngineHost.CreateAsset(name, go =>
            {
                // Types are added in array order, so Message exists before any helper type that
                // comes after it.
                foreach (Type type in all)
                {
                    go.AddComponent(type);
                }
                view(go);
            });
        }

        /// <summary>Currency from the server: its text, and a button that collects the amount.</summary>
        private static GameObject ServerCreditMessage()
        {
            // Both text and label are empty strings. The accept button is still built, and the
            // helper fills its label and body with currency text.
            return MessageView("ServerCreditMessage", "", "", go =>
            {
                // The lookups depend on MessageView having made "Text" and "AcceptButton" already,
                // and on Popups.Button having a child named "Label". Without them, Find returns
                // null and GetComponent throws.
                go.GetComponent<ServerCreditorMessageHelper>().Set("m_hardCurrencyButtonText", "inbox_collect_gems").Set("m_softCurrencyButtonText", "inbox_collect_coins")
                    .Set("m_bodyTextMesh", go.transform.Find("Text").GetComponent<tk2dTextMesh>())
                    .Set("m_buttonTextMesh", go.transform.Find("AcceptButton/Label").GetComponent<tk2dTextMesh>());
            }, typeof(ServerCreditorMessageHelper));
        }

        /// <summary>A big text from the server: its title, and a button that opens the whole text.</summary>
        private static GameObject BigTextMessage()
        {
            // The full-text popup is built once per BigTextMessage call and is held by the message
            // helper, not by the message list.
            GameObject popup = Popups.Make(typeof(BigTextPopup), go =>
            {
                go.GetComponent<BigTextPopup>().Set("m_titleTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Title"))
                    .Set("m_bodyTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Body"));
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "CloseButton", "Close") });
            });
            // A null accept label means no accept button. The Read button below is the view's only
            // button and belongs to the helper.
            return MessageView("BigTextMessage", "", null, go =>
            {
                // The helper reads the Text child that MessageView created, which is why build
                // runs after it.
                go.GetComponent<BigTextMessageHelper>().Set("m_bigTextPopup", popup).Set("m_textMesh", go.transform.Find("Text").GetComponent<tk2dTextMesh>())
                    .Set("m_uiItem", Popups.Button(go.transform, "ReadButton", "Read"));
            }, typeof(BigTextMessageHelper));
        }

        /// <summary>A store purchase that the server finished later: pending, claimable or failed, each with its button.</summary>
        private static GameObject RealtimeUpdateMessage()
        {
            // Null accept: the claim and dismiss buttons below belong to the helper, not to
            // Message.
            return MessageView("RealtimeUpdateMessage", "", null, go =>
            {
                Transform t = go.transform;
                // Three sibling hierarchies for claim, failed and pending. Only claim gets a
                // button to accept and only failed gets one to dismiss, while pending holds just
                // text.
                GameObject claim = SceneKit.Add(t, "Claim");
                GameObject failed = SceneKit.Add(t, "Failed");
                GameObject pending = SceneKit.Add(t, "Pending");
                // The helper is given the Message component on the same object so it can act on
                // the message itself.
                go.GetComponent<RealtimeUpdateMessageHelper>().Set("m_message", go.GetComponent<Message>())
                    .Set("m_pendingTextBody", "inbox_purchase_pending").Set("m_completeTextBody", "inbox_purchase_complete")
                    .Set("m_failureTextBody", "inbox_purchase_failed").Set("m_gemPackFormatString", "inbox_gem_pack")
                    .Set("m_claimHierarchy", claim).Set("m_failedHierarchy", failed).Set("m_pendingHierarchy", pending)
                    .Set("m_acceptButton", Popups.Button(claim.transform, "ClaimButton", "Claim"))
                    .Set("m_dismissButton", Popups.Button(failed.transform, "DismissButton", "OK"))
                    .Set("m_claimDescriptionTextMesh", SceneKit.Add<tk2dTextMesh>(claim.transform, "Text"))
                    .Set("m_failureDescriptionTextMesh", SceneKit.Add<tk2dTextMesh>(failed.transform, "Text"))
                    .Set("m_pendingDescriptionTextMesh", SceneKit.Add<tk2dTextMesh>(pending.transform, "Text"));
            }, typeof(RealtimeUpdateMessageHelper));
        }

        /// <summary>Lives from friends, or their requests for lives: the senders' portraits and names, and one button for all.</summary>
        private static GameObject LivesMessage(string name, string accept, Type helper, string one, string two, string many)
        {
            // Every lives message uses an empty text, which the display controller fills from the
            // one/two/many strings.
            return MessageView(name, "", accept, go =>
            {
                // A single Portraits object carries both the ScrollLayout and the portrait
                // controller, and the next lines read both back from it.
                Transform portraits = SceneKit.Add(go.transform, "Portraits", typeof(ScrollLayout), typeof(FacebookPortraitController)).transform;
                GameObject more = SceneKit.Add(go.transform, "MoreFriends");
                SceneKit.Add<tk2dTextMesh>(more.transform, "Text");
                // Enumerable.Range(1, 3) yields 1, 2 and 3, so the list holds Portrait1, Portrait2
                // and Portrait3 in that order, beside the MoreFriends object.
                portraits.GetComponent<FacebookPortraitController>().Set("m_moreFriends", more).Set("m_layoutControl", portraits.GetComponent<ScrollLayout>())
                    .Set("m_profileImagesOrdered", Enumerable.Range(1, 3).Select(i => SceneKit.Add<FacebookTextureQuadController>(portraits, "Portrait" + i)).ToList());
                // The chain ends on the display controller itself, because Set returns its
                // component's type, and that controller is then given to the helper.
                MultipleAppRequestDisplayController display = go.GetComponent<MultipleAppRequestDisplayController>()
                    .Set("m_singleLifeNamedText", one).Set("m_twoLivesNamedText", two).Set("m_moreLivesNamedText", many)
                    .Set("m_textMesh", go.transform.Find("Text").GetComponent<tk2dTextMesh>()).Set("m_fbProfilePictureControl", portraits.GetComponent<FacebookPortraitController>());
                // The helper is looked up by the Type passed in. This works because that same type
                // was added as a component through MessageView's trailing types.
                go.GetComponent(helper).Set("m_appRequestDisplayController", display);
            }, typeof(MultipleAppRequestDisplayController), helper);
        }

        /// <summary>Invite friends: its own button invites them, and the message stays.</summary>
        private static GameObject InviteFriendsMessage()
        {
            // Null accept: the Invite button belongs to the helper, and no accept button is made
            // to consume the message.
            return MessageView("InviteFriendsMessage", "Invite your friends to play!", null, go =>
            {
                go.GetComponent<InviteFriendsMessageHelper>().Set("m_uiItem", Popups.Button(go.transform, "InviteButton", "Invite"));
            }, typeof(InviteFriendsMessageHelper));
        }

        /// <summary>Rate the game: accept goes to the store, later asks again another time.</summary>
        private static GameObject RateGameMessage()
        {
            // Rate gets the usual accept button from MessageView, and the helper adds a Later
            // button beside it.
            return MessageView("RateGameMessage", "Enjoying the game? Please rate it!", "Rate", go =>
            {
                // The helper receives the Message so the Later button can act on this message.
                go.GetComponent<RateGameDismissMessageHelper>().Set("m_uiItem", Popups.Button(go.transform, "LaterButton", "Later"))
                    .Set("m_message", go.GetComponent<Message>());
            }, typeof(RateGameDismissMessageHelper));
        }

        /// <summary>Why the player should connect, the connect button (a Facebook log-in that closes the popup when done), and not now.</summary>
        private static GameObject ConnectToFacebookPopup()
        {
            // Popups.Make supplies the ConnectToFacebookPopup and UIPopUp components. The login
            // button component is added by hand inside the callback.
            return Popups.Make(typeof(ConnectToFacebookPopup), go =>
            {
                Transform t = go.transform;
                go.GetComponent<ConnectToFacebookPopup>().Set("m_messageTextMesh", SceneKit.Add<tk2dTextMesh>(t, "Message"));
                // A log-out button is still made because FacebookLoginButton has a field for one.
                // It is switched off at once, so only Connect shows.
                tk2dUIItem logOut = Popups.Button(t, "LogOutButton", "Log Out");
                logOut.gameObject.SetActive(false);
                // DismissAfterDone, together with the Connect button, sets how this popup closes
                // after the log-in.
                go.AddComponent<FacebookLoginButton>().Set("m_dismissMethod", FacebookLoginButton.DismissMethod.DismissAfterDone)
                    .Set("m_loginButton", Popups.Button(t, "ConnectButton", "Connect")).Set("m_logoutButton", logOut);
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "NotNowButton", "Not Now") });
            });
        }

        /// <summary>Picking a team: offline, a notice; otherwise the team choices (a choice with no team creates one).</summary>
        private static GameObject SelectTeamPopup()
        {
            // UIPopUp and ShowHierarchyIfMemberOfTeam must be on go before the callback, which
            // fetches both.
            return SceneKit.Prefab("SelectTeamPopup", go =>
            {
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Join a Team";
                GameObject offline = SceneKit.Add(t, "Offline");
                SceneKit.Add<tk2dTextMesh>(offline.transform, "Text").text = "You are offline.";
                GameObject choices = SceneKit.Add(t, "Choices");
                // The create-team choice is a TeamChoiceController with its own sprite button and
                // an empty Members parent for avatars.
                TeamChoiceController create = SceneKit.Add<TeamChoiceController>(choices.transform, "CreateTeam");
                tk2dUIItem createButton = SpriteButton(create.transform, "CreateButton", "Create a Team");
                // The choice is given the popup's UIPopUp, the button and its sprite, so the
                // choice controller holds the popup it belongs to.
                create.Set("m_popup", go.GetComponent<UIPopUp>()).Set("m_uiItem", createButton).Set("m_sprite", createButton.GetComponent<tk2dSlicedSprite>())
                    .Set("m_avatarParent", SceneKit.Add(create.transform, "Members").transform);
                // Only the offline and no-team hierarchies are set here. The team screen popup
                // below sets offline and team instead.
                go.GetComponent<ShowHierarchyIfMemberOfTeam>().Set("m_offlineHierarchy", offline).Set("m_noTeamHierarchy", choices);
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
            }, typeof(UIPopUp), typeof(ShowHierarchyIfMemberOfTeam));
        }

        /// <summary>The player's team: its name and league, its members and their moves today, the moves found, and leave.</summary>
        private static GameObject TeamScreenPopup()
        {
            // TeamRefreshController is added alongside the components the callback reads back, but
            // nothing here configures it.
            return SceneKit.Prefab("TeamScreenPopup", go =>
            {
                Transform t = go.transform;
                GameObject offline = SceneKit.Add(t, "Offline");
                SceneKit.Add<tk2dTextMesh>(offline.transform, "Text").text = "You are offline.";
                Transform team = SceneKit.Add(t, "Team").transform;
                SceneKit.Add<TeamNameDisplayController>(team, "TeamName").Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(team, "Name"));
                SceneKit.Add<TeamLeagueDisplayController>(team, "League").Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(team, "LeagueText"));
                // Two keys are stored, one for a single move and one for many moves, and the text
                // goes to the MovesFoundText child of the team object.
                SceneKit.Add<TeamMoveNotificationDisplayController>(team, "MovesFound").Set("m_notificationText", SceneKit.Add<tk2dTextMesh>(team, "MovesFoundText"))
                    .Set("m_notificationNamedTextKey_oneMove", "team_move_found_one").Set("m_notificationNamedTextKey_manyMoves", "team_move_found_many");

                // Members holds the spawner, the Rows object it fills with row copies, and the
                // scroll area over those rows.
                GameObject members = SceneKit.Add(team, "Members", typeof(TeamMemberStatusSpawner));
                GameObject rows = SceneKit.Add(members.transform, "Rows", typeof(ScrollLayout));
                // TeamMemberRow() builds a new row prefab on each TeamScreenPopup call. Rows is
                // both where rows are placed and the scroll area's content container.
                members.GetComponent<TeamMemberStatusSpawner>().Set("m_orientation", TeamMemberStatusSpawner.Orientation.Vertical)
                    .Set("m_teamMemberStatusObjectPrefab", TeamMemberRow()).Set("m_scrollViewTransform", rows.transform)
                    .Set("m_scrollableArea", SceneKit.Add<tk2dUIScrollableArea>(members.transform, "ScrollArea").Set("m_contentContainer", rows));

                // The leave button is a SpriteButton because the controller is given its sprite as
                // the background.
                LeaveTeamButtonController leave = SceneKit.Add<LeaveTeamButtonController>(team, "LeaveTeam");
                tk2dUIItem leaveButton = SpriteButton(leave.transform, "LeaveButton", "Leave Team");
                leave.Set("m_popup", go.GetComponent<UIPopUp>()).Set("m_uiItem", leaveButton).Set("m_uiItemBackground", leaveButton.GetComponent<tk2dSlicedSprite>())
                    .Set("m_confirmLeaveTeamTitle", "leave_team_title").Set("m_confirmLeaveTeamBody", "leave_team_body")
                    .Set("m_confirmLeaveTeamOkButton", "leave_team_ok").Set("m_confirmLeaveTeamCancelButton", "leave_team_cancel");
                // This popup sets the offline and team hierarchies, and the select team popup sets
                // the no-team one.
                go.GetComponent<ShowHierarchyIfMemberOfTeam>().Set("m_offlineHierarchy", offline).Set("m_teamHierarchy", team.gameObject);
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
            }, typeof(UIPopUp), typeof(ShowHierarchyIfMemberOfTeam), typeof(TeamRefreshController));
        }

        /// <summary>
        /// One member row: avatar, name and the count of moves found today, all read by
        /// TeamMemberStatusController.
        /// </summary>
        private static GameObject TeamMemberRow()
        {
            return SceneKit.Prefab("TeamMemberRow", go =>
            {
                // The controller is fetched from go, so it relies on the trailing type having been
                // added before the callback.
                go.GetComponent<TeamMemberStatusController>().Set("m_avatarControl", SceneKit.Add<ProfileAvatarDisplayController>(go.transform, "Avatar"))
                    .Set("m_playerNameTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Name"))
                    .Set("m_movesFoundTodayTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "MovesToday"));
            }, typeof(TeamMemberStatusController));
        }

        /// <summary>The team play tutorial shown after a level: join a team opens the team screen.</summary>
        private static GameObject JoinTeamTutorialPopup()
        {
            // The popup gets a Join button for the tutorial controller and a Later button that
            // only dismisses.
            return Popups.Make(typeof(JoinTeamTutorialPopup), go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Text").text = "Teams are open! Join a team and play the daily challenge together.";
                // The controller holds its own UIPopUp, and Join is its button, separate from the
                // dismiss list.
                go.GetComponent<JoinTeamTutorialPopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_uiItem", Popups.Button(go.transform, "JoinButton", "Join a Team"));
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "LaterButton", "Later") });
            });
        }
    }
}
