using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The daily reward, the daily challenge and the achievements: their screens, popups and banners.</summary>
    public static class RewardsBuilder
    {
        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
            // The daily challenge (its boards and the achievement banners are the game screen's): the moves found in it,
            // its tutorials, and its popup, which the team gather round's reward popup offers again to try once more.
            GameObject dailyChallenge = DailyChallengePopup();
            Get<FindTeamMoveHandler>(managers).Set("m_teamMoveFoundPopup", FoundMovePopup());
            // The moves tutorial is a plain Notice, with no class of its own.
            Get<TeamplayUnlockHandler>(managers).Set("m_dailyChallengeTutorialPopup", DailyChallengeTutorialPopup())
                .Set("m_dcMoveTutorialPopup", Popups.Notice("DailyChallengeMovesTutorialPopup", "Each daily challenge you play may find extra moves for tomorrow's challenge."));
            // The unavailable title, body and button are text keys, not shown text.
            Get<ShowDailyChallengeScreenController>(managers).Set("m_preTeamGamePopup", dailyChallenge)
                .Set("m_dailyChallengeUnavailableTitle", "daily_challenge_unavailable_title")
                .Set("m_dailyChallengeUnavailableBody", "daily_challenge_unavailable_body")
                .Set("m_dailyChallengeUnavailableButton", "daily_challenge_unavailable_button");
            // The gather rule's m_rewardPopup must already hold a popup with
            // TeamplayRewardDisplayController. Its pre-game popup becomes the same daily-challenge
            // prefab the screen controller gets.
            SceneKit.Get<GameObject>(Get<GameRuleMultiPlayGather>(root), "m_rewardPopup").GetComponent<TeamplayRewardDisplayController>()
                .Set("m_preGameMultiplayerPopup", dailyChallenge);
        }

        /// <summary>What the map screen shows for these jobs.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
            ShowAchievementsButton achievements = SceneKit.Add<ShowAchievementsButton>(mapScreen, "Achievements");
            GameObject toaster = SceneKit.Add(achievements.transform, "Toaster");
            // The toaster and its number sit under the achievements button.
            achievements.Set("m_uiItem", Popups.Button(achievements.transform, "AchievementsButton", "Achievements"))
                .Set("m_achievementsPopupPrefab", AchievementsPopup()).Set("m_toaster", toaster)
                .Set("m_toasterNumber", SceneKit.Add<tk2dTextMesh>(toaster.transform, "Number"));

            OpenTeamPreGameScreen dailyChallenge = SceneKit.Add<OpenTeamPreGameScreen>(mapScreen, "DailyChallenge");
            // One object holds item, collider, renderer, sprite and text rather than the
            // Popups.Button layout, so the text is set on the button itself.
            GameObject play = SceneKit.Add(dailyChallenge.transform, "DailyChallengeButton",
                typeof(tk2dUIItem), typeof(Collider), typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(tk2dTextMesh));
            play.GetComponent<tk2dTextMesh>().text = "Daily Challenge";
            dailyChallenge.Set("m_playGameButton", play.GetComponent<tk2dUIItem>());
        }

        /// <summary>
        /// This includes inactive objects, so managers switched off at build time are still found.
        /// It returns the first match, or null if there is none.
        /// </summary>
        private static T Get<T>(Transform parent) where T : Component
        {
            return parent.GetComponentInChildren<T>(true);
        }



        /// <summary>Every achievement with its progress and reward, the platform's own achievements screen, and close.</summary>
        private static GameObject AchievementsPopup()
        {
            return Popups.Make(typeof(ShowAchievementsPopup), go =>
            {
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Achievements";
                GameObject content = SceneKit.Add(t, "Content", typeof(LayoutGrid));
                // Each achievement row gets a cell 60 high.
                content.GetComponent<LayoutGrid>().Set("m_cellHeight", 60f);
                ShowGameCenterButtonController platform = SceneKit.Add<ShowGameCenterButtonController>(t, "PlatformAchievements");
                platform.Set("m_uiItem", Popups.Button(platform.transform, "PlatformAchievementsButton", "Google Play"));
                // Set returns its target, so m_scrollableArea gets the scroll area itself, whose
                // content container is the grid that holds the rows.
                go.GetComponent<ShowAchievementsPopup>().Set("m_achievementItemPrefab", AchievementRowPrefab())
                    .Set("m_layoutGrid", content.GetComponent<LayoutGrid>())
                    .Set("m_scrollableArea", SceneKit.Add<tk2dUIScrollableArea>(t, "ScrollArea").Set("m_contentContainer", content))
                    .Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
            });
        }

        /// <summary>One achievement: its name, what it asks, its progress, its reward and the claim button (or the mark of a claimed reward).</summary>
        private static GameObject AchievementRowPrefab()
        {
            // The root is made with AchievementDisplayItem, so GetComponent in the build step
            // finds it.
            return SceneKit.Prefab("AchievementRow", go =>
            {
                Transform t = go.transform;
                GameObject reward = SceneKit.Add(t, "Reward", typeof(CostLabelDisplayController));
                // The currency marks are text labels; the controller takes their GameObjects.
                reward.GetComponent<CostLabelDisplayController>().Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(reward.transform, "Value"))
                    .Set("m_softCurrencySpriteObject", Label(reward.transform, "Beans", "beans"))
                    .Set("m_hardCurrencySpriteObject", Label(reward.transform, "Gems", "gems"));
                // The claim button carries its own text mesh rather than a Label child, so its
                // text is set on the same object; Claimed does likewise.
                tk2dUIItem claim = SceneKit.Add(t, "ClaimButton", typeof(tk2dUIItem), typeof(Collider), typeof(MeshRenderer), typeof(tk2dTextMesh)).GetComponent<tk2dUIItem>();
                claim.GetComponent<tk2dTextMesh>().text = "Claim";
                tk2dSprite claimed = SceneKit.Add(t, "Claimed", typeof(MeshRenderer), typeof(tk2dSprite), typeof(tk2dTextMesh)).GetComponent<tk2dSprite>();
                claimed.GetComponent<tk2dTextMesh>().text = "Claimed";
                go.GetComponent<AchievementDisplayItem>().Set("m_nameText", SceneKit.Add<tk2dTextMesh>(t, "Name"))
                    .Set("m_descriptionText", SceneKit.Add<tk2dTextMesh>(t, "Description"))
                    .Set("m_progressBar", SceneKit.Add<tk2dUIProgressBar>(t, "ProgressBar"))
                    .Set("m_progressText", SceneKit.Add<tk2dTextMesh>(t, "Progress"))
                    .Set("m_lockedSprite", Label(t, "Locked", "Locked"))
                    .Set("m_rewardDisplay", reward.GetComponent<CostLabelDisplayController>())
                    .Set("m_claimRewardButton", claim).Set("m_rewardClaimedSprite", claimed);
            }, typeof(AchievementDisplayItem));
        }

        /// <summary>
        /// This returns the GameObject because the fields it fills take objects, not text meshes.
        /// </summary>
        private static GameObject Label(Transform parent, string name, string text)
        {
            tk2dTextMesh label = SceneKit.Add<tk2dTextMesh>(parent, name);
            label.text = text;
            return label.gameObject;
        }

        /// <summary>The daily challenge is open: come and play, shown once when the player nears its level.</summary>
        private static GameObject DailyChallengeTutorialPopup()
        {
            return Popups.Make(typeof(DailyChallengeTutorialPopup), go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Text").text = "The daily challenge is open: a new board to play each day!";
                go.GetComponent<DailyChallengeTutorialPopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_uiItem", Popups.Button(go.transform, "OpenButton", "Let's go"));
            });
        }

        /// <summary>
        /// Today's challenge: its moves (with what the player and team found), the moves found waiting to be claimed,
        /// tomorrow's moves, a boost to take, and play (once a day) or close.
        /// </summary>
        private static GameObject DailyChallengePopup()
        {
            return Popups.Make(typeof(PlayTeamGameController), go =>
            {
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Daily Challenge";
                SceneKit.Add<TotalMovesForBlimpLabel>(t, "TotalMoves").Set("m_totalUsableTeamMovesTextMesh", SceneKit.Add<tk2dTextMesh>(t, "TotalMovesText"));
                SceneKit.Add<MovesFoundTodayLabel>(t, "MovesForTomorrow").Set("m_movesFoundTodayTextMesh", SceneKit.Add<tk2dTextMesh>(t, "MovesForTomorrowText"));

                GameObject claim = SceneKit.Add(t, "ClaimMovesButton", typeof(tk2dUIItem), typeof(Collider), typeof(tk2dSlicedSprite), typeof(ClaimMovesButtonController));
                // The controller also gets the collider and background. Its label text comes from
                // the two keys, claim or no moves.
                claim.GetComponent<ClaimMovesButtonController>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_claimMovesButtonText", "daily_challenge_claim_moves").Set("m_noMovesButtonText", "daily_challenge_no_moves")
                    .Set("m_buttonTextMesh", SceneKit.Add<tk2dTextMesh>(claim.transform, "Label"))
                    .Set("m_spriteBackground", claim.GetComponent<tk2dSlicedSprite>()).Set("m_collider", claim.GetComponent<Collider>())
                    .Set("m_uiItem", claim.GetComponent<tk2dUIItem>());

                // The boost choice sits inside this popup, and the play controller gets its
                // BoostImpController.
                GameObject boosts = Popups.BoostImps(t);

                tk2dUIItem play = SceneKit.Add(t, "PlayButton", typeof(tk2dUIItem), typeof(tk2dSlicedSprite)).GetComponent<tk2dUIItem>();
                // The play text is one of two keys, can play or already played. The label is a
                // child added with no text.
                go.GetComponent<PlayTeamGameController>().Set("m_canPlayText", "daily_challenge_play").Set("m_alreadyPlayedText", "daily_challenge_played")
                    .Set("m_popup", go.GetComponent<UIPopUp>()).Set("m_playGameButton", play)
                    .Set("m_dismissPopupButton", Popups.Button(t, "CloseButton", "Close"))
                    .Set("m_playGameTextMesh", SceneKit.Add<tk2dTextMesh>(play.transform, "Label"))
                    .Set("m_playGameSprite", play.GetComponent<tk2dSlicedSprite>())
                    .Set("m_boostSelectionController", boosts.GetComponent<BoostImpController>());

                GameObject tiers = SceneKit.Add(t, "GatherTargets", typeof(ScrollLayout));
                // The spawner's view is GatherTargets, which is also the scroll area's content, so
                // the targets scroll.
                SceneKit.Add<GatherTargetSpawner>(t, "GatherTargetSpawner").Set("m_gatherTargetObjectPrefab", GatherTargetPrefab())
                    .Set("m_scrollViewTransform", tiers.transform).Set("m_scrollableArea", SceneKit.Add<tk2dUIScrollableArea>(t, "GatherTargetsScrollArea").Set("m_contentContainer", tiers));
            });
        }

        /// <summary>One of today's gather targets: the count to gather and its reward.</summary>
        private static GameObject GatherTargetPrefab()
        {
            // The root is made with GatherTargetDisplayController so the build step can reach it.
            return SceneKit.Prefab("GatherTarget", go => go.GetComponent<GatherTargetDisplayController>()
                .Set("m_rewardTargetTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Target"))
                .Set("m_rewardDetailsTextMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Reward")), typeof(GatherTargetDisplayController));
        }

        /// <summary>Moves found for tomorrow's challenge: tomorrow's count and the moves just found; it closes itself, or on OK.</summary>
        private static GameObject FoundMovePopup()
        {
            return Popups.Make(typeof(FoundDailyChallengeMovePopup), go =>
            {
                Transform t = go.transform;
                GameObject display = SceneKit.Add(t, "Moves", typeof(MoveFoundDisplayController), typeof(SmartCounterDisplay));
                tk2dTextMesh current = SceneKit.Add<tk2dTextMesh>(display.transform, "Tomorrow");
                GameObject found = SceneKit.Add(display.transform, "Found");
                // The counter display and the move controller sit on one object and refer to each
                // other; "{0}" shows the bare count.
                display.GetComponent<SmartCounterDisplay>().Set("m_textMesh", current).Set("m_format", "{0}")
                    .Set("m_smartCounter", display.GetComponent<MoveFoundDisplayController>());
                display.GetComponent<MoveFoundDisplayController>().Set("m_movesFoundGameObject", found).Set("m_currentMoveTextMesh", current)
                    .Set("m_numberOfMovesFoundTextMesh", SceneKit.Add<tk2dTextMesh>(found.transform, "Count"))
                    .Set("m_smartCounterDisplay", display.GetComponent<SmartCounterDisplay>()).Set("m_currentMoveText", "daily_challenge_moves_tomorrow");
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "You found a move!";
                // The popup closes itself after a delay of 4 or earlier on OK; the popup class
                // holds the auto-dismiss as well.
                DismissPopupAfterDelay autoDismiss = go.AddComponent<DismissPopupAfterDelay>().Set("m_popup", go.GetComponent<UIPopUp>()).Set("m_delay", 4f);
                go.GetComponent<FoundDailyChallengeMovePopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_dismissPopupItem", Popups.Button(t, "OkButton", "OK")).Set("m_popupAutoDismiss", autoDismiss)
                    .Set("m_displayControl", display.GetComponent<MoveFoundDisplayController>());
            });
        }
    }
}
