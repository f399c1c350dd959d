/*
 * Builds the game screen of the Bootstrap scene from a single Build call. The Board object with
 * all its logic components goes under the scene root; the HUD, targets, boosts and round popups go
 * under the game screen; and the round-end popups go to the GameFlowCoordinator on the root. Build
 * first creates the shared objects (one effect prefab, board, HUD, rules, moves and score
 * counters, and the no-valid-moves popup) and passes them down, so that every consumer references
 * the same instance. BuildBoard must run before BuildHud, because BuildHud looks up the rule
 * components that BuildBoard adds. Assets come from Resources paths or from path-only references.
 */
using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>
    /// The game screen of the Bootstrap scene: the board (a world of its own beside the screens, empty between rounds),
    /// the HUD over it, the in-game boosts, and the popups of a round.
    /// </summary>
    public static class GameScreenBuilder
    {
        /// <summary>World units between spaces: the UI camera shows one unit a pixel, so a swipe of this many pixels moves one space.</summary>
        private const float GridSpacing = 72f;

        /// <summary>
        /// Expects a GameFlowCoordinator on the root and the DailyChallengeManager and
        /// AchievementsAPI components under managers. The rules transform is passed on and not
        /// looked up again.
        /// </summary>
        public static void Build(Transform gameScreen, Transform managers)
        {
            // One effect prefab serves the targets, the combo reactions and every BoardEffects
            // entry. OutOfMovesPopup builds a separate one of its own.
            GameObject effect = EffectPrefab();
            // The board sits under the scene root rather than under gameScreen, so it lives beside
            // the screens instead of inside this one.
            Transform root = gameScreen.root;
            // All nine logic components share the Board object, so board.GetComponent finds each
            // one later and they can reference each other.
            Transform board = SceneKit.Add(root, "Board", typeof(GameBoard), typeof(SearchTools), typeof(PieceCreationAlgorithms), typeof(DamagePatterns),
                typeof(PanicShuffler), typeof(Digger), typeof(ComboTracker), typeof(LastHurrah), typeof(ScoreCalculator)).transform;
            Transform hud = SceneKit.Add(gameScreen, "HUD", typeof(GUIGameInterface), typeof(PopupUIReferenceHelper), typeof(InGameBoostController)).transform;
            Transform rules = SceneKit.Add(board, "Rules", typeof(GameRuleSelection)).transform;
            // MovesCounter is an empty object. It is given to PopupUIReferenceHelper and is the
            // target the add-moves reactions fly their effects to.
            Transform movesCounter = SceneKit.Add(gameScreen, "MovesCounter").transform;
            // Score is a text counter fed by the current score, and it is the target of the points
            // reaction.
            Transform score = Counter<SmartCounterFetchCurrentScore>(gameScreen, "Score");

            // The no-valid-moves popup is made once here because both GameBoard and
            // GameFlowCoordinator need the same prefab.
            GameObject noValidMoves = Popups.Make(typeof(NoValidMovesPopup), go => go.GetComponent<NoValidMovesPopup>()
                .Set("m_titleText", Text(go.transform, "Title", "")).Set("m_okButton", Popups.Button(go.transform, "OkButton", "OK")));
            // Order matters: BuildBoard adds the rule children that BuildHud fetches with Get.
            // Called the other way round, those fields would get null.
            BuildBoard(board, rules, noValidMoves);
            BuildHud(gameScreen, hud, board, rules, movesCounter, score, effect);
            BuildBoosts(gameScreen, hud, board);

            // The coordinator gets the board, the last hurrah, the board asset table, and the
            // three round-end popup prefabs.
            root.GetComponent<GameFlowCoordinator>().Set("m_gameBoard", board.GetComponent<GameBoard>())
                .Set("m_lastHurrah", board.GetComponent<LastHurrah>())
                .Set("m_assetTable", Resources.Load<AssetSelectionTable>("GameData/BoardAssetTable"))
                .Set("m_outOfMovesPopupPrefab", OutOfMovesPopup())
                .Set("m_noValidMovesPopupPrefab", noValidMoves)
                .Set("m_losePopupPrefab", LosePopup());

            // BoardEffects is added under managers, and its m_effects list receives one entry per
            // effect type from Effects, each bound to the shared effect prefab.
            SceneKit.Add<BoardEffects>(managers, "BoardEffects").SetItems("m_effects", Effects(effect));
            AchievementBanners(root, managers);

            // The daily challenge manager's built-in multiplayer levels come from the
            // DailyChallengeMapTemplate resource.
            Get<DailyChallengeManager>(managers).Set("m_builtInMultiplayerLevels", Load<MapTemplate>("Areas/DailyChallengeMapTemplate"));
            // FillBlanks runs last, on the board and on the game screen, after every Set above has
            // been made.
            SceneKit.FillBlanks(board.gameObject);
            SceneKit.FillBlanks(gameScreen.gameObject);
        }

        /// <summary>The board and its parts: spaces and pieces from their prefabs, the rules, the combo reactions, the last hurrah.</summary>
        private static void BuildBoard(Transform board, Transform rules, GameObject noValidMoves)
        {
            GameBoard gameBoard = board.GetComponent<GameBoard>();
            // Spaces and Pieces are the parent nodes for spawned spaces and pieces.
            Transform spaces = SceneKit.Add(board, "Spaces").transform;
            Transform pieces = SceneKit.Add(board, "Pieces").transform;
            GameObject dim = SceneKit.Add(board, "Dim");
            // The dim object starts inactive, and BoardDim keeps it as the hierarchy it shows.
            dim.SetActive(false);
            BoardDim boardDim = SceneKit.Add<BoardDim>(board, "BoardDim").Set("m_dimHierarchy", dim);

            // The board's spacing is the same GridSpacing the space prefab uses for its drag
            // threshold. The three match consequences are kept in the order MatchFive, MatchLorT,
            // MatchFour.
            gameBoard.Set("m_spacePrefab", SpacePrefab()).Set("m_spaceNode", spaces).Set("m_gridSpacing", GridSpacing)
                .Set("m_defaultSpaceType", Resources.Load<SpaceType>("SpaceTypes/Normal"))
                .Set("m_pieceCreator", board.GetComponent<PieceCreationAlgorithms>()).Set("m_searchTools", board.GetComponent<SearchTools>())
                .Set("m_damagePatterns", board.GetComponent<DamagePatterns>()).Set("m_panicShuffler", board.GetComponent<PanicShuffler>())
                .Set("m_digger", board.GetComponent<Digger>()).Set("m_comboTracker", board.GetComponent<ComboTracker>())
                .Set("m_ruleSelection", rules.GetComponent<GameRuleSelection>())
                .Set("m_scoringData", Resources.Load<ScoringData>("GameData/ScoringData"))
                .Set("m_matchConsequences", new[] { Load<MatchConsequence>("MatchConsequences/MatchFive"),
                    Load<MatchConsequence>("MatchConsequences/MatchLorT"), Load<MatchConsequence>("MatchConsequences/MatchFour") })
                .Set("m_noValidMovesPopup", noValidMoves);
            // SearchTools, PieceCreationAlgorithms and PanicShuffler each point back at the same
            // GameBoard.
            board.GetComponent<SearchTools>().Set("m_board", gameBoard);
            // The piece creator spawns pieces under Pieces at a temporary scale of one.
            board.GetComponent<PieceCreationAlgorithms>().Set("m_board", gameBoard).Set("m_tilePrefab", PiecePrefab())
                .Set("m_pieceLocationNode", pieces).Set("m_searchTools", board.GetComponent<SearchTools>()).Set("m_temporaryPieceScale", Vector3.one);
            // These references are built with null and only a ResourcePath, so each one names its
            // asset by path; the same three modification paths appear again for LastHurrah.
            board.GetComponent<DamagePatterns>().Set("m_verticalPieceModREF", new PieceModificationReference(null) { ResourcePath = "PieceModifications/StripedVertical" })
                .Set("m_horizontalPieceModREF", new PieceModificationReference(null) { ResourcePath = "PieceModifications/StripedHorizontal" })
                .Set("m_glowingPieceModREF", new PieceModificationReference(null) { ResourcePath = "PieceModifications/Glowing" })
                .Set("m_boardDim", boardDim);
            board.GetComponent<PanicShuffler>().Set("m_board", gameBoard);
            // Digging targets rock pieces, the same RockPiece type that the blocker reaction
            // destroys.
            board.GetComponent<Digger>().Set("m_digPieceTypeREF", new PieceTypeReference(null) { ResourcePath = "PieceTypes/RockPiece" });
            // The score calculator loads the same ScoringData path as the board.
            board.GetComponent<ScoreCalculator>().Set("m_scoreData", Resources.Load<ScoringData>("GameData/ScoringData"));

            // Seven rule types, each on a child of Rules named after its type. This gives Get
            // exactly one match per rule type.
            foreach (Type rule in new[] { typeof(GameRuleScoreMoveLimit), typeof(GameRuleEndless), typeof(GameRuleHarvest), typeof(GameRuleClear),
                typeof(GameRuleDig), typeof(GameRuleOrderedExactHarvest), typeof(GameRuleMultiPlayGather) })
            {
                // The type is passed as the component to add, so the child is named rule.Name and
                // carries that rule.
                SceneKit.Add(rules, rule.Name, rule);
            }
            // Each rule is bound to its own RuleSelection value, one to one. Only the dig rule
            // also needs a component, the board's Digger.
            Get<GameRuleScoreMoveLimit>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.ScoreMoveLimit);
            Get<GameRuleEndless>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.Endless);
            Get<GameRuleHarvest>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.Harvest);
            Get<GameRuleClear>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.Clear);
            Get<GameRuleDig>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.Dig).Set("m_digger", board.GetComponent<Digger>());
            Get<GameRuleOrderedExactHarvest>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.OrderedSpecifiedMatches);
            Get<GameRuleMultiPlayGather>(rules).Set("m_activeForRuleType", GameRules.RuleSelection.MultiPlayGather);
        }

        private static void BuildHud(Transform gameScreen, Transform hud, Transform board, Transform rules, Transform movesCounter, Transform score, GameObject effect)
        {
            // The HUD reads the harvest, clear and ordered-harvest rules directly, so these must
            // exist, which BuildBoard guarantees.
            GameBoard gameBoard = board.GetComponent<GameBoard>();
            hud.GetComponent<GUIGameInterface>().Set("m_gameBoard", gameBoard).Set("m_harvestGameMode", Get<GameRuleHarvest>(rules))
                .Set("m_clearGameMode", Get<GameRuleClear>(rules)).Set("m_orderedHarvest", Get<GameRuleOrderedExactHarvest>(rules))
                .Set("m_digger", board.GetComponent<Digger>());
            // The moves counter reaches popups through PopupUIReferenceHelper on the HUD.
            hud.GetComponent<PopupUIReferenceHelper>().Set("m_movesCounter", movesCounter.gameObject);

            Transform stars = SceneKit.Add<StarBar>(gameScreen, "StarBar").transform;
            // The score fetcher is added by hand, and StarBar receives it through GetComponent of
            // the base SmartCounterFetch, which finds this subclass.
            stars.gameObject.AddComponent<SmartCounterFetchCurrentScore>();
            // Each filled star is a text object of one, two or three asterisks.
            stars.GetComponent<StarBar>().Set("m_gameScreen", gameScreen.GetComponent<GameScreen>()).Set("m_smartCounter", stars.GetComponent<SmartCounterFetch>())
                .Set("m_starOneFilled", Text(stars, "Star1", "*").gameObject).Set("m_starTwoFilled", Text(stars, "Star2", "**").gameObject)
                .Set("m_starThreeFilled", Text(stars, "Star3", "***").gameObject);

            // The targets of the level's rule: only the part for the rule in play shows.
            Transform targets = SceneKit.Add<GameModeDisplay>(gameScreen, "Targets").transform;
            // One target prefab serves both the harvest and the ordered targets. Each target has a
            // count text, a done marker, and the shared effect for collecting.
            GameObject targetPrefab = SceneKit.Prefab("Target", go => go.GetComponent<HarvestTypeDetails>().Set("m_collectEffectPrefab", effect)
                .Set("m_countText", Text(go.transform, "Count", "")).Set("m_completeHierarchy", Text(go.transform, "Done", "done").gameObject), typeof(HarvestTypeDetails));
            // Both the harvest and the ordered displays carry a LayoutGrid for their target items
            // and a component that shows or hides them by orientation.
            GameObject harvest = SceneKit.Add(targets, "HarvestTargets", typeof(ShowHarvestDetails), typeof(LayoutGrid), typeof(ShowAndHideBasedOnOrientation));
            harvest.GetComponent<ShowHarvestDetails>().Set("m_harvestDetailsPrefab", targetPrefab).Set("m_layoutGrid", harvest.GetComponent<LayoutGrid>())
                .Set("m_showHideOrientationComponent", harvest.GetComponent<ShowAndHideBasedOnOrientation>());
            GameObject order = SceneKit.Add(targets, "OrderTargets", typeof(ShowOrderedHarvestDetails), typeof(LayoutGrid), typeof(ShowAndHideBasedOnOrientation));
            order.GetComponent<ShowOrderedHarvestDetails>().Set("m_harvestDetailsPrefab", targetPrefab).Set("m_boardController", gameBoard)
                .Set("m_orderedHarvestController", Get<GameRuleOrderedExactHarvest>(rules)).Set("m_layoutGrid", order.GetComponent<LayoutGrid>())
                .Set("m_showHideOrientationComponent", order.GetComponent<ShowAndHideBasedOnOrientation>());
            GatherTypeDetails gather = SceneKit.Add<GatherTypeDetails>(targets, "GatherTarget");
            gather.Set("m_countText", Text(gather.transform, "Gathered", ""));
            // Each inner array alternates a field name and a value, so each array makes one entry
            // pairing a rule with the object shown for it. Only Harvest, OrderedSpecifiedMatches
            // and MultiPlayGather have an entry.
            targets.GetComponent<GameModeDisplay>().SetItems("m_ruleTransforms",
                new object[] { "m_rule", GameRules.RuleSelection.Harvest, "m_gameObject", harvest },
                new object[] { "m_rule", GameRules.RuleSelection.OrderedSpecifiedMatches, "m_gameObject", order },
                new object[] { "m_rule", GameRules.RuleSelection.MultiPlayGather, "m_gameObject", gather.gameObject });
            // Iterating a Transform visits only its direct children, so the three target displays
            // start hidden until GameModeDisplay shows the one for the rule.
            foreach (Transform t in targets)
            {
                t.gameObject.SetActive(false);
            }
            gameScreen.GetComponent<GameScreen>().Set("m_gameModeDisplay", targets.GetComponent<GameModeDisplay>());
            // The camera is the first tk2dCamera anywhere under the root, inactive ones included,
            // and both orientation components share it.
            tk2dCamera camera = gameScreen.root.GetComponentInChildren<tk2dCamera>(true);
            harvest.GetComponent<ShowAndHideBasedOnOrientation>().Set("m_camera", camera);
            order.GetComponent<ShowAndHideBasedOnOrientation>().Set("m_camera", camera);
            // The gather rule drives the same GatherTarget shown in the targets, and it owns the
            // teamplay reward popup.
            Get<GameRuleMultiPlayGather>(rules).Set("m_gatherDetails", gather).Set("m_rewardPopup", TeamplayRewardPopup());

            ComboCauldronCharacter cauldron = SceneKit.Add<ComboCauldronCharacter>(gameScreen, "ComboCauldron");
            // Fill(cauldron, 1) to Fill(cauldron, 3) give three hidden fill sprites in level
            // order.
            cauldron.Set("m_fillLevels", new[] { Fill(cauldron, 1), Fill(cauldron, 2), Fill(cauldron, 3) });
            // Seven combo colours map to paths, for example "Red" becomes "Combos/RedCombo".
            board.GetComponent<ComboTracker>().Set("m_comboCauldron", cauldron).Set("m_ruleSelection", rules.GetComponent<GameRuleSelection>())
                .Set("m_validCombosREF", Array.ConvertAll(new[] { "Red", "Yellow", "Blue", "Purple", "Orange", "Green", "Halloween" },
                    c => new ComboHarvestableReference(null) { ResourcePath = "Combos/" + c + "Combo" }))
                .Set("m_reactionTypes", ComboReactions(board, movesCounter, score, effect));

            // The banner text starts hidden, and LastHurrah keeps it as m_showHierarchy.
            GameObject banner = Text(gameScreen, "LastHurrah", "Last hurrah!").gameObject;
            banner.SetActive(false);
            // Modifications and effect types are listed in the same order, horizontal, vertical
            // and glowing, so index i of one matches index i of the other. At most three are
            // applied at once.
            board.GetComponent<LastHurrah>().Set("m_board", gameBoard).Set("m_searchTools", board.GetComponent<SearchTools>())
                .Set("m_modifications", Array.ConvertAll(new[] { "StripedHorizontal", "StripedVertical", "Glowing" },
                    m => new PieceModificationReference(null) { ResourcePath = "PieceModifications/" + m }))
                .Set("m_effectTypes", new[] { BoardEffects.EffectType.StripedHorizontal, BoardEffects.EffectType.StripedVertical, BoardEffects.EffectType.Glowing })
                .Set("m_maxAtOnce", 3).Set("m_showHierarchy", banner).Set("m_scoringSystem", board.GetComponent<ScoreCalculator>());

            // The imp of the colour boost chosen before the round.
            Transform imps = SceneKit.Add<ActivePieceBiasBoostsDisplay>(gameScreen, "ActiveBoost").transform;
            // Each of the seven colours becomes one entry pairing a hidden-by-default imp text,
            // such as "Red boost", with its piece type, for example "PieceTypes/RedPiece".
            imps.GetComponent<ActivePieceBiasBoostsDisplay>().Set("m_gameScreen", gameScreen.GetComponent<GameScreen>()).SetItems("m_linkedImps",
                Array.ConvertAll(new[] { "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "White" }, colour => new object[]
                {
                    "m_imp", Text(imps, colour + "Imp", colour + " boost").gameObject,
                    "m_forPieceType", new PieceTypeReference(null) { ResourcePath = "PieceTypes/" + colour + "Piece" }
                }));
            // The beans display writes to a text mesh on its own object.
            SoftCurrencyEarnedThisRoundDisplayController earned = SceneKit.Add<SoftCurrencyEarnedThisRoundDisplayController>(gameScreen, "BeansEarned");
            earned.Set("m_softCurrencyValueText", earned.gameObject.AddComponent<tk2dTextMesh>());
            StatusBar(gameScreen);
        }

        /// <summary>What each combo result does, each a reaction beside the board.</summary>
        private static ComboReaction[] ComboReactions(Transform board, Transform movesCounter, Transform score, GameObject effect)
        {
            GameBoard gameBoard = board.GetComponent<GameBoard>();
            // Every reaction is a child of ComboReactions on the board, and each carries the
            // ComboResultType it answers.
            Transform reactions = SceneKit.Add(board, "ComboReactions").transform;
            // Seven reactions in all. The moves ones fly effects to movesCounter and the points
            // one to score. The blocker one removes ice and bomb modifications and rock pieces.
            // The beans one is given only its result type.
            return new ComboReaction[]
            {
                SceneKit.Add<AddMovesComboReaction>(reactions, "AddMoves").Set("m_resultType", ComboHarvestable.ComboResultType.AddMoves)
                    .Set("m_gameBoard", gameBoard).Set("m_movesTarget", movesCounter).Set("m_fxPrefab", effect),
                SceneKit.Add<ScoreBonusComboReaction>(reactions, "AddPoints").Set("m_resultType", ComboHarvestable.ComboResultType.AddPoints)
                    .Set("m_gameBoard", gameBoard).Set("m_scoreTarget", score).Set("m_fxPrefab", effect),
                SceneKit.Add<AddExtremeMovesComboReaction>(reactions, "AddExtremeMoves").Set("m_resultType", ComboHarvestable.ComboResultType.AddExtremeMoves)
                    .Set("m_gameBoard", gameBoard).Set("m_movesTarget", movesCounter).Set("m_fxPrefab", effect),
                SceneKit.Add<SpawnSpecialComboReaction>(reactions, "AddSpecials").Set("m_resultType", ComboHarvestable.ComboResultType.AddSpecials)
                    .Set("m_gameBoard", gameBoard).Set("m_fxPrefab", effect),
                SceneKit.Add<DestroyBlockerComboReaction>(reactions, "RemoveBlockers").Set("m_resultType", ComboHarvestable.ComboResultType.RemoveBlockers)
                    .Set("m_gameBoard", gameBoard).Set("m_effectPrefab", effect)
                    .Set("m_blockersToDestroyREF", new[] { new BehaviourModificationReference(null) { ResourcePath = "BehaviourModifications/Ice" },
                        new BehaviourModificationReference(null) { ResourcePath = "BehaviourModifications/Bomb" } })
                    .Set("m_piecesToDestroyREF", new[] { new PieceTypeReference(null) { ResourcePath = "PieceTypes/RockPiece" } }),
                SceneKit.Add<EarnCurrencyComboReaction>(reactions, "AddBeans").Set("m_resultType", ComboHarvestable.ComboResultType.AddBeans),
                SceneKit.Add<HalloweenSpecialComboReaction>(reactions, "SpecialEvent").Set("m_resultType", ComboHarvestable.ComboResultType.SpecialEventCombo)
                    .Set("m_gameBoard", gameBoard).Set("m_fxPrefab", effect).Set("m_treatChance0To1", 0.5f)
                    .Set("m_bombMod", new BehaviourModificationReference(null) { ResourcePath = "BehaviourModifications/Bomb" }).Set("m_minBombRange", 8).Set("m_maxBombRange", 12)
                    .Set("m_rainbowPiece", new PieceTypeReference(null) { ResourcePath = "PieceTypes/RainbowPiece" }).Set("m_trickOrTreatSpinner", TrickOrTreatSpinner()),
            };
        }

        /// <summary>The Halloween combo's spinner: it plays a trick or a treat clip, then goes.</summary>
        private static GameObject TrickOrTreatSpinner()
        {
            // The spinner has one treat and one trick clip of 3 seconds each, both on an Animation
            // that does not autoplay, and m_completeBeforeEndTime is 0.5.
            return SceneKit.Prefab("TrickOrTreatSpinner", go =>
            {
                AnimationClip treat = new AnimationClip { name = "Treat", length = 3f };
                AnimationClip trick = new AnimationClip { name = "Trick", length = 3f };
                go.GetComponent<TrickOrTreatSpinner>().Set("m_treatAnimations", new[] { treat }).Set("m_trickAnimations", new[] { trick })
                    .Set("m_completeBeforeEndTime", 0.5f)
                    .Set("m_animation", go.AddComponent<Animation>().Set("m_clips", new[] { treat, trick }).Set("m_playAutomatically", false));
            }, typeof(TrickOrTreatSpinner));
        }

        /// <summary>The in-game boost buttons (remove a piece, swap two), the boosts they start, and the settings button.</summary>
        private static void BuildBoosts(Transform gameScreen, Transform hud, Transform board)
        {
            GameBoard gameBoard = board.GetComponent<GameBoard>();
            // One message text, hidden at the start, is shared by both boosts. Each boost writes
            // its own ids to it.
            tk2dTextMesh message = Text(gameScreen, "BoostMessage", "");
            message.gameObject.SetActive(false);
            // BoostButton puts the boost and its use button on the same button object, so the
            // returned boost is then wired to the board here.
            RemovePieceBoost remove = BoostButton<RemovePieceBoost>(gameScreen, "RemovePieceButton", "Remove a piece", BoostType.RemovePiece);
            remove.Set("m_board", gameBoard).Set("m_searchTools", board.GetComponent<SearchTools>()).Set("m_messageHierarchy", message.gameObject)
                .Set("m_messageText", message).Set("m_messageId", "remove_piece_boost_message");
            // The swap boost has separate ids for the first and the second pick. Its highlight
            // prefab is built with a null lambda, so it gets no extra setup.
            SwapPiecesBoost swap = BoostButton<SwapPiecesBoost>(gameScreen, "SwapPiecesButton", "Swap two pieces", BoostType.SwapPieces);
            swap.Set("m_board", gameBoard).Set("m_searchTools", board.GetComponent<SearchTools>()).Set("m_messageHierarchy", message.gameObject)
                .Set("m_messageText", message).Set("m_firstPieceMessageId", "swap_pieces_first_message")
                .Set("m_secondPieceMessageId", "swap_pieces_second_message").Set("m_highlightPiecePrefab", SceneKit.Prefab("SwapHighlight", null));

            // The recharge popup shows its description by key, plus a cost and buy button and a
            // sprite for the boost.
            GameObject rechargePopup = Popups.Make(typeof(RechargeOrPurchaseBoostPopup), go => go.GetComponent<RechargeOrPurchaseBoostPopup>()
                .Set("m_descriptionNamedTextKey", "recharge_or_purchase_boost_body").Set("m_popup", go.GetComponent<UIPopUp>())
                .Set("m_textMesh", Text(go.transform, "Description", "")).Set("m_purchaseButton", Popups.Button(go.transform, "PurchaseButton", "Buy now"))
                .Set("m_costLabel", CostLabel(go.transform, "Cost")).Set("m_boostSprite", SceneKit.Add<tk2dSprite>(go.transform, "Boost")));
            // Wait is the recharge popup's only dismiss button.
            Dismissable(rechargePopup, "CloseButton", "Wait");
            // The boost controller waits 0.1 seconds before showing the gem display and 1 second
            // while it waits.
            hud.GetComponent<InGameBoostController>().Set("m_boardController", gameBoard).Set("m_rechargeOrPurchaseBoostPopup", rechargePopup)
                .Set("m_gemDisplayShowDelay", 0.1f).Set("m_gemDisplayWaitDelay", 1f);

            // The in-game settings popup prefab comes from ExtrasBuilder, and the Settings button
            // opens it.
            GameObject settingsPopup = ExtrasBuilder.InGameSettingsPopup();
            tk2dUIItem settings = Popups.Button(gameScreen, "SettingsButton", "Settings");
            settings.gameObject.AddComponent<ShowInGameSettingsPopupButton>().Set("m_uiItem", settings).Set("m_inGameSettingsPopup", settingsPopup);
        }

        /// <summary>
        /// The button carries both components: the boost of type T and UseInGameBoostButton, and
        /// both hold the same BoostType. The cost, free and unlocked displays are children of the
        /// button.
        /// </summary>
        private static T BoostButton<T>(Transform parent, string name, string label, BoostType type) where T : InGameBoost
        {
            tk2dUIItem button = Popups.Button(parent, name, label);
            T boost = button.gameObject.AddComponent<T>().Set("m_boostType", type);
            button.gameObject.AddComponent<UseInGameBoostButton>().Set("m_uiItem", button).Set("m_boost", boost).Set("m_boostType", type)
                .Set("m_costLabel", CostLabel(button.transform, "Cost")).Set("m_freeHierarchy", Text(button.transform, "Free", "free").gameObject)
                .Set("m_unlockedDisplay", SceneKit.Add(button.transform, "Unlocked"));
            return boost;
        }

        /// <summary>The player's gems, beans and lives, shown over the board while a boost is chosen or bought.</summary>
        private static void StatusBar(Transform gameScreen)
        {
            Transform bar = SceneKit.Add(gameScreen, "StatusBar").transform;
            // Six parts: three counters for gems, beans and lives, two empty get-more objects, and
            // a fader.
            GameObject[] parts =
            {
                Counter<SmartCounterFetchCurrentGold>(bar, "Gems").gameObject, Counter<SmartCounterFetchCurrentSilver>(bar, "Beans").gameObject,
                Counter<SmartCounterFetchCurrentLives>(bar, "Lives").gameObject, SceneKit.Add(bar, "GetGems"), SceneKit.Add(bar, "GetLives"),
                SceneKit.Add(bar, "Fader")
            };
            // Every part starts inactive, and StatusBarDisplayer keeps them all as the objects it
            // may show.
            foreach (GameObject part in parts)
            {
                part.SetActive(false);
            }
            bar.gameObject.AddComponent<StatusBarDisplayer>().Set("m_objectsToShow", parts);
        }

        /// <summary>The banner that tells of an achievement completed, over the game while a round runs.</summary>
        private static void AchievementBanners(Transform root, Transform managers)
        {
            // The banner manager sits under the scene root, outside the game screen, and banners
            // spawn under it.
            Transform banners = SceneKit.Add<AchievementBannerManager>(root, "AchievementBanners").transform;
            // Each banner stays for 2 seconds, and its name text starts empty.
            GameObject banner = SceneKit.Prefab("AchievementBanner", go => go.GetComponent<AchievementBanner>().Set("m_howLongToShowBannerFor", 2f)
                .Set("m_achievementNameText", Text(go.transform, "Name", "")), typeof(AchievementBanner));
            banners.GetComponent<AchievementBannerManager>().Set("m_bannerPrefab", banner).Set("m_bannerParent", banners);
            // AchievementsAPI under managers is given the banner manager.
            Get<AchievementsAPI>(managers).Set("m_achievementBannerManager", banners.GetComponent<AchievementBannerManager>());
        }

        private static GameObject OutOfMovesPopup()
        {
            return Popups.Make(typeof(OutOfMovesPopup), go =>
            {
                Transform t = go.transform;
                // Skip and NoSkip are two alternative hierarchies: buy moves, free continue and
                // their texts live under NoSkip, and the skip button and its cost under SkipOffer.
                GameObject skip = SceneKit.Add(t, "SkipOffer");
                GameObject noSkip = SceneKit.Add(t, "NoSkipOffer");
                // Each button or display field takes an array, and here each array holds one item.
                // Give Up and Invite Friends sit outside both hierarchies.
                go.GetComponent<OutOfMovesPopup>().Set("m_fxPrefab", EffectPrefab())
                    .Set("m_giveUpButtons", new[] { Popups.Button(t, "GiveUpButton", "Give up") })
                    .Set("m_moreMovesButtons", new[] { Popups.Button(noSkip.transform, "BuyMovesButton", "Buy moves") })
                    .Set("m_useFreeContinueButtons", new[] { Popups.Button(noSkip.transform, "FreeContinueButton", "Free continue") })
                    .Set("m_skipButtons", new[] { Popups.Button(skip.transform, "SkipButton", "Skip level") })
                    .Set("m_getMoreTexts", new[] { Text(noSkip.transform, "MoreMoves", "") })
                    .Set("m_moreMovesCostDisplays", new[] { CostLabel(noSkip.transform, "MovesCost") })
                    .Set("m_skipCostDisplays", new[] { CostLabel(skip.transform, "SkipCost") })
                    .Set("m_skipHierarchies", new[] { skip }).Set("m_noSkipHierarchies", new[] { noSkip })
                    .Set("m_inviteFriendsButton", Popups.Button(t, "InviteFriendsButton", "Ask friends for moves"));
                // ShowStatusBar set to Gems asks the status bar to show the gem part while this
                // popup is up.
                SceneKit.Add<ShowStatusBar>(t, "ShowGems").Set("m_showParts", StatusBarDisplayer.ShowType.Gems);
            });
        }

        private static GameObject LosePopup()
        {
            return Popups.Make(typeof(LosePopup), go =>
            {
                Transform t = go.transform;
                // ScoreDisplay gets three empty star objects and three empty score texts, paired
                // by index.
                Transform stars = SceneKit.Add<ScoreDisplay>(t, "Stars").transform;
                stars.GetComponent<ScoreDisplay>().Set("m_stars", new[] { SceneKit.Add(stars, "Star1"), SceneKit.Add(stars, "Star2"), SceneKit.Add(stars, "Star3") })
                    .Set("m_starScoreTexts", new[] { Text(stars, "Score1", ""), Text(stars, "Score2", ""), Text(stars, "Score3", "") });
                // Back to map and Retry are the lose popup's two buttons. The reason text starts
                // empty, and the beans line has fixed text.
                go.GetComponent<LosePopup>().Set("m_backToMapButton", Popups.Button(t, "MapButton", "Back to map"))
                    .Set("m_retryLevelButton", Popups.Button(t, "RetryButton", "Retry")).Set("m_scoreDisplay", stars.GetComponent<ScoreDisplay>())
                    .Set("m_loseStringTextMesh", Text(t, "Reason", "")).Set("m_softCurrencyEarnedDisplay", Text(t, "BeansEarned", "Beans earned!").gameObject);
            });
        }

        private static GameObject TeamplayRewardPopup()
        {
            return Popups.Make(typeof(TeamplayRewardDisplayController), go =>
            {
                Transform t = go.transform;
                // This popup has its own GatherTypeDetails, separate from the one in the targets.
                GatherTypeDetails gathered = SceneKit.Add<GatherTypeDetails>(t, "Gathered");
                gathered.Set("m_countText", Text(gathered.transform, "Count", ""));
                tk2dUIItem accept = Popups.Button(t, "AcceptButton", "Collect");
                tk2dUIItem retry = Popups.Button(t, "TryAgainButton", "Try again");
                // Collect and Try Again each get a tk2dSlicedSprite stored beside their item. The
                // reward count steps up every 0.5 seconds.
                go.GetComponent<TeamplayRewardDisplayController>().Set("m_gatherDetails", gathered).Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_acceptRewardUiItem", accept).Set("m_acceptRewardSprite", accept.gameObject.AddComponent<tk2dSlicedSprite>())
                    .Set("m_tryAgainUiItem", retry).Set("m_tryAgainSprite", retry.gameObject.AddComponent<tk2dSlicedSprite>())
                    .Set("m_textMesh", Text(t, "Reward", "")).Set("m_costLabel", CostLabel(t, "RewardAmount")).Set("m_incrementTime", 0.5f);
            });
        }

        /// <summary>A space: its texture, and the press and swipe that either start a swap or pick the space for a boost.</summary>
        private static GameObject SpacePrefab()
        {
            // The Space root carries a tap item, a DragCalculator reading from that item, and
            // GameBoardSpace.
            return SceneKit.Prefab("Space", go =>
            {
                tk2dUIItem item = go.GetComponent<tk2dUIItem>();
                go.GetComponent<DragCalculator>().Set("m_uiItem", item);
                // A drag must cover GridSpacing / 3, that is 72 / 3 = 24 units, before it counts.
                // The texture is a child sprite.
                go.GetComponent<GameBoardSpace>().Set("m_uiItem", item).Set("m_dragCalculator", go.GetComponent<DragCalculator>())
                    .Set("m_minDragDist", GridSpacing / 3f).Set("m_texture", SceneKit.Add(go.transform, "Texture", typeof(tk2dSprite), typeof(MeshRenderer)).GetComponent<tk2dSprite>());
            }, typeof(tk2dUIItem), typeof(DragCalculator), typeof(GameBoardSpace));
        }

        /// <summary>A piece: its sprite, its special's and blocker's sprites, and the blocker's number (a bomb's countdown).</summary>
        private static GameObject PiecePrefab()
        {
            // The piece's countdown text starts empty.
            return SceneKit.Prefab("Piece", go => go.GetComponent<ActivePiece>().Set("m_behaviourText", Text(go.transform, "Countdown", "")), typeof(ActivePiece));
        }

        /// <summary>Every effect the board plays: a blank that moves to its target and goes after a second.</summary>
        private static GameObject EffectPrefab()
        {
            // Each effect removes itself after 1 second, and m_rePool is false.
            return SceneKit.Prefab("Effect", go => go.GetComponent<DestroySelfAfterTime>().Set("m_destroyTime", 1f).Set("m_rePool", false),
                typeof(FXTrigger), typeof(DestroySelfAfterTime));
        }

        private static object[][] Effects(GameObject effect)
        {
            // Enum.GetValues returns the members sorted by value. The loop starts at index 1, so
            // the first member gets no binding: an enum of four members yields three bindings, for
            // the members at indexes 1 to 3.
            Array types = Enum.GetValues(typeof(BoardEffects.EffectType));
            object[][] bindings = new object[types.Length - 1][];
            for (int i = 1; i < types.Length; i++)
            {
                // Each binding alternates field names and values, giving the effect type and the
                // shared effect prefab.
                bindings[i - 1] = new object[] { "m_effectType", types.GetValue(i), "m_effectPrefab", effect };
            }
            return bindings;
        }

        private static tk2dSprite Fill(ComboCauldronCharacter cauldron, int level)
        {
            // Each fill level is one object with a sprite and a text mesh. The text reads, for
            // example, "level 2", and the object starts inactive.
            tk2dSprite fill = SceneKit.Add(cauldron.transform, "Fill" + level, typeof(tk2dSprite), typeof(tk2dTextMesh)).GetComponent<tk2dSprite>();
            fill.GetComponent<tk2dTextMesh>().text = "level " + level;
            fill.gameObject.SetActive(false);
            return fill;
        }

        /// <summary>A text showing a counter's value.</summary>
        private static Transform Counter<TFetch>(Transform parent, string name) where TFetch : SmartCounterFetch
        {
            // The fetch type TFetch decides which value is shown. The display writes it with
            // format "{0}", so 1200 shows as "1200".
            GameObject go = SceneKit.Add(parent, name, typeof(tk2dTextMesh), typeof(TFetch), typeof(SmartCounterDisplay));
            go.GetComponent<SmartCounterDisplay>().Set("m_textMesh", go.GetComponent<tk2dTextMesh>()).Set("m_format", "{0}")
                .Set("m_smartCounter", go.GetComponent<TFetch>());
            return go.transform;
        }

        private static CostLabelDisplayController CostLabel(Transform parent, string name)
        {
            CostLabelDisplayController label = SceneKit.Add<CostLabelDisplayController>(parent, name);
            // Returns the label after giving it a text mesh on its own object.
            return label.Set("m_textMesh", label.gameObject.AddComponent<tk2dTextMesh>());
        }

        private static void Dismissable(GameObject popup, string name, string label)
        {
            // The new button replaces the popup's dismiss list and is its only entry.
            popup.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(popup.transform, name, label) });
        }

        private static tk2dTextMesh Text(Transform parent, string name, string text)
        {
            // The mesh is created under the parent and its text is set directly.
            tk2dTextMesh mesh = SceneKit.Add<tk2dTextMesh>(parent, name);
            mesh.text = text;
            return mesh;
        }

        private static T Load<T>(string path) where T : UnityEngine.Object
        {
            // Returns null when nothing of type T is at the path.
            return Resources.Load<T>(path);
        }

        private static T Get<T>(Transform parent) where T : Component
        {
            // The search includes inactive children and returns the first match, or null if there
            // is none.
            return parent.GetComponentInChildren<T>(true);
        }
    }
}
