/*
 * Drives real levels through EngineHost and the Player command runner, then checks the rules
 * through what the session, the move counter, popups and save data report. Each test calls
 * StartLevel first. It boots the scenes (optionally with earlier levels already completed), fixes
 * the random seed, selects a level and repaints every matchable piece so that no line of three
 * exists. Put then sets single pieces, MatchLine builds an almost-complete line and swipes its
 * last piece in, and Swipe and Tap issue the commands a player's input would. Time moves only when
 * the test calls EngineHost.RunFor or RunUntil, so every wait is in simulated seconds.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    /// <summary>
    /// The board's rules as the Player joins them: a level started through the flow coordinator, its pieces set where a
    /// test needs them, and swipes and taps made as a player makes them.
    /// </summary>
    public class BoardTests : GameTest
    {
        /// <summary>
        /// StartLevel reads these at index (x + 2y) mod 5, so the list must keep exactly five
        /// entries for its no-line pattern to hold.
        /// </summary>
        private static readonly string[] s_colours = { "Red", "Orange", "Yellow", "Green", "Blue" };

        /// <summary>
        /// Looked up with FindObjectOfType on every access, so it refers to the board of the scene
        /// now running, including after a restart.
        /// </summary>
        private static GameBoard Board
        {
            get { return UnityEngine.Object.FindObjectOfType<GameBoard>(); }
        }

        /// <summary>
        /// The current level's session data: the tests read scores, combos, boosts used and harvest
        /// counts from it and spend turns through it.
        /// </summary>
        private static LevelSessionData Session
        {
            get { return SessionData.Instance.GetCurrentLevelSessionData(); }
        }

        /// <summary>
        /// Null when no popup is showing, so a test can assert Null to mean that no popup is open.
        /// </summary>
        private static string PopupName
        {
            get { return UIPopupManager.Instance.ActivePopup == null ? null : UIPopupManager.Instance.ActivePopup.name; }
        }

        /// <summary>Boots the game and starts a level; its coloured pieces are then laid out so that no line is made.</summary>
        private static void StartLevel(int index, string levelSet = null, int currentLevel = 0)
        {
            // A positive currentLevel goes through StartAtProgress, which records the earlier
            // levels as completed and restarts the app on that save. Zero boots a fresh app and
            // runs it for five simulated seconds.
            if (currentLevel > 0)
            {
                StartAtProgress(currentLevel);
            }
            else
            {
                Scenes.Start();
                EngineHost.RunFor(5f);
            }
            // Set after boot and before the level is chosen, so the UnityEngine.Random sequence
            // from the level's start onward repeats from run to run.
            UnityEngine.Random.seed = 11;
            SaveData.Instance.SettingsModel.UnlockAllBoostsAndCombos = true;
            // Level 1's board tutorial would hold the board to its own swap: these rounds are a player's who has seen it.
            SaveData.Instance.TutorialProgressModel.MarkTutorialAsComplete("Board_Level001");
            // The level is selected by set and index. The following simulated second lets the
            // board appear before FindObjectOfType looks for it.
            GameFlowCoordinator.Instance.SelectLevel(new LevelReference(levelSet, index), true);
            EngineHost.RunFor(1f);
            // Only spaces holding a matchable piece are repainted; empty spaces and unmatchable
            // pieces keep what the level gave them.
            foreach (GameBoardSpace space in Board.GetSpaces())
            {
                if (space.GetActivePiece() != null && space.GetActivePiece().IsMatchable())
                {
                    // The colour index (x + 2y) mod 5 steps by 1 along a row and by 2 up a column.
                    // So any three repainted pieces in a row get indices k, k+1, k+2, and any
                    // three in a column get k, k+2, k+4, all different. Row 0 reads Red, Orange,
                    // Yellow, Green, Blue, Red, and (2,1) gets index 4, Blue.
                    Put(space.GetX(), space.GetY(), s_colours[(space.GetX() + 2 * space.GetY()) % 5]);
                }
            }
            // Lets the repainted pieces settle before the test places its own.
            EngineHost.RunFor(0.5f);
        }

        /// <summary>
        /// Replaces whatever is at (x, y): the space is emptied at once, then a piece is made from
        /// the PieceTypes resource named colour + "Piece". For example, Put(2, 0, "Orange") loads
        /// PieceTypes/OrangePiece. Colour reverses this naming.
        /// </summary>
        private static void Put(int x, int y, string colour, string special = null)
        {
            GameBoardSpace space = Board.Get(x, y);
            Board.ClearSpaceInstant(space);
            Board.GetPieceCreator().CreatePiece(space, Resources.Load<PieceType>("PieceTypes/" + colour + "Piece"), Vector2.zero, false);
            if (special != null)
            {
                // The modification goes on the piece just created and is loaded from
                // PieceModifications by name, such as StripedHorizontal or Glowing.
                space.GetActivePiece().SetModification(Resources.Load<PieceModification>("PieceModifications/" + special));
            }
        }

        /// <summary>A move in the right-hand columns, so a refill needs no shuffle, which can fail on StartLevel's five colours.</summary>
        private static void LeaveAMove()
        {
            // With Red at (7,0) and (7,1), swiping (6,2) right to (7,2) makes a column of three.
            // Columns 6 and 7 lie outside every line MatchLine builds in these tests, since x0 is
            // 0 or 3 there.
            Put(7, 0, "Red");
            Put(7, 1, "Red");
            Put(6, 2, "Red");
        }

        private static string Colour(int x, int y)
        {
            // Drops "Piece" from the piece type's resource name, so a RedPiece reads "Red", the
            // spelling Put takes.
            return Board.Get(x, y).GetPieceType().name.Replace("Piece", "");
        }

        private void Swipe(int x, int y, int dx, int dy, float wait = 4f)
        {
            // Sends a drag on the named space with the offset in spaces multiplied by 72; Swipe(2,
            // 1, 0, -1) sends "drag Space2_1 0 -72". The default four seconds cover the swap and
            // what follows it; callers pass a longer or zero wait where they need one.
            m_commands.Run("drag Space" + x + "_" + y + " " + dx * 72 + " " + dy * 72);
            EngineHost.RunFor(wait);
        }

        /// <summary>A line of three of the colour at (x0..x0+2, y): the third piece is swiped down into place.</summary>
        private void MatchLine(string colour, int x0, int y, int length = 3, string special = null)
        {
            // Puts colour along x0 to x0+length-1 on row y, except at x0+2, which gets Orange so
            // the line stays broken. The missing piece of colour sits above it at (x0+2, y+1), and
            // the downward swipe swaps the two. MatchLine("Red", 0, 0) leaves Red at (0,0), (1,0)
            // and (2,1) with Orange at (2,0); after the swipe, row 0 holds three Reds. Both
            // x0+length-1 and y+1 must lie on the board.
            for (int x = x0; x < x0 + length; x++)
            {
                Put(x, y, x == x0 + 2 ? "Orange" : colour);
            }
            // A special goes on the piece swiped in, so it is one of the matched pieces.
            Put(x0 + 2, y + 1, colour, special);
            Swipe(x0 + 2, y + 1, 0, -1);
        }


        [Fact]
        public void ALineClearsScoresUsesAMoveAndTheBoardRefills()
        {
            StartLevel(0);
            MatchLine("Red", 0, 0);

            // Of level 0's 20 moves, one is spent. The score reaches at least 60, leaving room for
            // cascades, and the board is idle and full again.
            Assert.Equal(19, GUIGameInterface.Instance.GetMovesRemaining());
            Assert.True(Session.GetScore() >= 60);
            Assert.True(Board.IsInteractive());
            Assert.All(Board.GetSpaces().Cast<GameBoardSpace>(), s => Assert.True(s.IsFilled() && !s.GetActivePiece().IsMoving()));
        }

        [Fact]
        public void ASwapMakingNoLineIsSwappedBack()
        {
            StartLevel(0);
            // The StartLevel pattern puts Red at (0,0) and Orange at (1,0). Swapping them makes no
            // line, so no move is spent, one invalid try is counted, and both pieces end where
            // they began.
            Swipe(0, 0, 1, 0);

            Assert.Equal(20, GUIGameInterface.Instance.GetMovesRemaining());
            Assert.Equal(1, Session.GetInvalidMovesTried());
            Assert.Equal("Red", Colour(0, 0));
            Assert.Equal("Orange", Colour(1, 0));
        }

        [Theory]
        [InlineData(4, "StripedHorizontal")]
        [InlineData(5, "Opal")]
        public void ALongerLineMakesASpecialWhereTheSwipeEnded(int length, string special)
        {
            StartLevel(0);
            Put(3, 1, "Orange");
            // The swipe completes a line of four or five on row 0 at x = 2. The special appears at
            // (2,0), where the swiped piece landed: StripedHorizontal for four, Opal for five.
            MatchLine("Red", 0, 0, length);

            Assert.Equal(special, Board.Get(2, 0).GetPieceModification().GetModificationType().ToString());
        }

        [Fact]
        public void AnLShapeMakesAGlowingPiece()
        {
            StartLevel(0);
            // Reds sit at (0,0), (1,0), (2,1), (2,2) and (3,0). Swiping (3,0) left into (2,0)
            // completes row 0 from x 0 to 2 and column 2 from y 0 to 2, an L whose corner (2,0)
            // becomes Glowing.
            Put(0, 0, "Red");
            Put(1, 0, "Red");
            Put(2, 1, "Red");
            Put(2, 2, "Red");
            Put(3, 0, "Red");
            Swipe(3, 0, -1, 0);

            Assert.Equal(PieceModification.ModificationType.Glowing, Board.Get(2, 0).GetPieceModification().GetModificationType());
        }

        [Fact]
        public void AMatchedStripedPieceClearsItsRowAndTwoSpecialsSwappedTogetherGoOff()
        {
            StartLevel(9);
            // The matched line includes a horizontal stripe, so the score floor is well above the
            // 60 a plain line is held to in the first test.
            MatchLine("Red", 0, 0, 3, "StripedHorizontal");
            int afterStripe = Session.GetScore();
            Assert.True(afterStripe >= 60 + 100 + 40 * 8);
            // A long cascade can outlast the swipe's wait; the next swipe needs the board back.
            RunUntil(Board.IsInteractive, 30f);
            // Read again once the board is idle, so the check below counts only the points from
            // the special swap.
            afterStripe = Session.GetScore();

            // A striped Red and a Glowing Blue sit side by side on row 3; the swipe swaps them
            // into each other and waits eight seconds.
            Put(3, 3, "Red", "StripedHorizontal");
            Put(4, 3, "Blue", "Glowing");
            Swipe(3, 3, 1, 0, 8f);

            Assert.True(Session.GetScore() - afterStripe >= 400);
        }

        [Fact]
        public void TwoMatchesOfOneColourInARowMakeACombo()
        {
            StartLevel(0, null, 3);
            // Three separate Red lines are swiped in: row 0 from x 0, row 4 from x 3 and row 2
            // from x 0. Three more seconds pass before the combo count and the moves are read.
            MatchLine("Red", 0, 0);
            MatchLine("Red", 3, 4);
            MatchLine("Red", 0, 2);
            EngineHost.RunFor(3f);

            Assert.Equal(1, Session.GetCombosAchievedForPiece("RedPiece"));
            Assert.Equal(18, GUIGameInterface.Instance.GetMovesRemaining());
        }

        [Fact]
        public void InAnEventRoundThreeWhiteMatchesMakeTheHalloweenComboWhoseTrickPutsBombsOnTheBoard()
        {
            StartLevel(0, "Halloween", 3);
            // LeaveAMove keeps a move in columns 6 and 7, which these White lines do not touch.
            // The static s_forceNextTrick is set before the three matches that make the combo.
            LeaveAMove();
            HalloweenSpecialComboReaction.s_forceNextTrick = true;
            MatchLine("White", 0, 0);
            MatchLine("White", 3, 4);
            MatchLine("White", 0, 2);
            EngineHost.RunFor(6f);

            Assert.Equal(1, Session.GetCombosAchievedForPiece("WhitePiece"));
            // m_trickCombos is read from the session by field name through SceneKit.Get, so
            // renaming that field breaks this check.
            Assert.Equal(1, SceneKit.Get<int>(Session, "m_trickCombos"));
            // Its bombs are on the board (a later cascade may have matched one away).
            Assert.Contains(Board.GetSpaces().Cast<GameBoardSpace>(), s => s.GetActivePiece() != null && s.GetActivePiece().GetBehaviourModification() != null);
        }

        [Fact]
        public void ReachingTheScoreWinsSavesProgressAndUnlocksTheNextLevel()
        {
            StartLevel(0);
            // 1000 points go straight into the session first, so the single line that follows is
            // the winning move. The 150 simulated seconds cover the end-of-round screens up to the
            // map.
            Session.ScorePoints(1000, null, BoardEffects.EffectColor.None);
            MatchLine("Red", 0, 0);
            EngineHost.RunFor(150f);

            LevelReference level = new LevelReference(null, 0);
            Assert.True(SaveData.Instance.ProgressModel.GetIsLevelComplete(level));
            Assert.Equal(3, SaveData.Instance.ProgressModel.GetStarsForLevel(level));
            Assert.Equal(1, SaveData.Instance.StatusModel.CurrentLevel);
            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            // The win also moves CurrentLevel to 1 and stores the first-level attribution flag. At
            // this early progress no review popup shows, unlike in the next test.
            Assert.Equal(1, PlayerPrefsWrapper.GetInt("Attribution_AppFirstLevelComplete"));
            Assert.NotEqual("AskForReviewPopup(Clone)", PopupName);
        }

        [Fact]
        public void AWinAfterDaysOfPlayPastLevelFifteenAsksForAReview()
        {
            // This test sets its own conditions for the review popup: progress at 16, a wait until
            // AskForReview is enabled, and a first session four days back. The daily challenge
            // tutorial is also marked shown before the winning move.
            StartLevel(0, null, 16);
            RunUntil(() => AskForReview.Instance.GetIsEnabled(), 10f);
            SaveData.Instance.ProgressModel.FirstSessionBeganDateTime = DateTime.UtcNow.AddDays(-4);
            SaveData.Instance.TutorialProgressModel.HasShownDailyChallengeTutorial = true;
            Session.ScorePoints(1000, null, BoardEffects.EffectColor.None);
            MatchLine("Red", 0, 0);
            EngineHost.RunFor(150f);

            Assert.Equal("AskForReviewPopup(Clone)", PopupName);
        }

        [Fact]
        public void RetryingALostLevelWithNoLivesLeftGoesBackToTheMapAndOffersLives()
        {
            StartLevel(0);
            // One life is left, and the line spends a move before giving up. The later test that
            // quits before any move keeps all 5 lives.
            SaveData.Instance.StatusModel.Lives = 1;
            MatchLine("Red", 0, 0);
            Tap("SettingsButton", 2f);
            Tap("InGameSettingsPopup(Clone)/GiveUpButton", 2f);
            Tap("MessagePopup(Clone)/TwoButtons/ConfirmButton", 2f);
            // Retrying from the lose popup with the last life gone leaves the round and opens the
            // map with the lives popup.
            Tap("LosePopup(Clone)/RetryButton", 3f);

            Assert.False(GameFlowCoordinator.Instance.IsRoundRunning());
            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            Assert.Equal("LivesPopup(Clone)", PopupName);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void RunningOutOfMovesOffersMoreAndGivingUpLosesALife(int level)
        {
            StartLevel(level);
            // Turns are spent until one is left, so the line below is the last move and brings up
            // the out-of-moves offer. It sits on row 6 from x 4, with its piece swiped down from
            // row 7.
            while (GUIGameInterface.Instance.GetMovesRemaining() > 1)
            {
                Session.UseTurn();
            }
            MatchLine("Green", 4, 6);
            Assert.Equal("OutOfMovesPopup(Clone)", PopupName);

            // Giving up from that offer costs one of the 5 lives and records one failure of this
            // level.
            Tap("OutOfMovesPopup(Clone)/GiveUpButton", 2f);
            Assert.Equal("LosePopup(Clone)", PopupName);
            Assert.Equal(4, SaveData.Instance.StatusModel.GetLives());
            Assert.Equal(1, SaveData.Instance.ProgressModel.GetTimesFailedLevel(new LevelReference(null, level)));
        }

        [Fact]
        public void OnceEveryContinueOfTheTableIsUsedRunningOutOfMovesLosesTheLevel()
        {
            StartLevel(0);
            // Marks as used as many continues as the configuration's table lists, so running out
            // of moves goes straight to the lose popup with no offer.
            for (int i = 0; i < Configuration.Current.MiscData.Continues.Count; i++)
            {
                Session.AddContinueUsed();
            }
            while (GUIGameInterface.Instance.GetMovesRemaining() > 1)
            {
                Session.UseTurn();
            }
            MatchLine("Green", 4, 6);

            Assert.Equal("LosePopup(Clone)", PopupName);
            Assert.Equal(4, SaveData.Instance.StatusModel.GetLives());
        }

        [Fact]
        public void CollectingEveryHarvestTargetWins()
        {
            StartLevel(1);
            // Makes up to 12 lines on rows 0, 2, 4 and 6 in turn (2 * (i % 4), so i = 5 uses row
            // 2), stopping once the round's main part is over. Red is matched while RedPiece
            // harvest is left, then Purple.
            for (int i = 0; i < 12 && !GameFlowCoordinator.Instance.IsMainPartOfRoundOver(); i++)
            {
                MatchLine(Session.GetHarvestLeft()["RedPiece"] > 0 ? "Red" : "Purple", 0, 2 * (i % 4));
            }

            Assert.True(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
            Assert.All(Session.GetHarvestLeft().Values, left => Assert.Equal(0, left));
        }

        [Fact]
        public void ClearingEveryDirtySpaceWins()
        {
            StartLevel(2);
            // Makes up to 20 lines while dirty spaces remain: x0 alternates between 2 and 3, and y
            // steps through 2 to 5 every two tries. So i = 0, 1, 2, 3 give (2,2), (3,2), (2,3),
            // (3,3), and i = 8 returns to (2,2).
            for (int i = 0; i < 20 && GUIGameInterface.Instance.GetNumberOfUnclearedPieces() > 0; i++)
            {
                MatchLine("Red", 2 + i % 2, 2 + (i / 2) % 4);
            }

            Assert.Equal(0, GUIGameInterface.Instance.GetNumberOfUnclearedPieces());
            Assert.True(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
        }

        [Fact]
        public void AGlowingPiecesBlastCleansEachSpaceAroundItOnce()
        {
            StartLevel(2);
            DamagePatterns blast = UnityEngine.Object.FindObjectOfType<DamagePatterns>();
            // Red sits at (2,3) and (3,3), Orange at (4,3), and a Glowing Red at (4,4). The
            // downward swipe completes the Red line on row 3, with the Glowing piece ending at
            // (4,3).
            Put(2, 3, "Red");
            Put(3, 3, "Red");
            Put(4, 3, "Orange");
            Put(4, 4, "Red", "Glowing");
            // A zero wait hands control straight to RunUntil, so the test sees the blast start and
            // then finish instead of running past it.
            Swipe(4, 4, 0, -1, 0f);
            RunUntil(blast.IsRunning, 5f);
            RunUntil(() => !blast.IsRunning(), 5f);

            // The blast at (4, 3) reaches the doubly dirty (4, 4) once, which leaves it dirty (read before a refill can match there).
            Assert.Equal("Dirty", Board.Get(4, 4).GetSpaceType().name);
        }

        [Fact]
        public void DiggingToTheTargetDepthWins()
        {
            StartLevel(3);
            // Makes up to 20 lines on row 2 from x 0, 3 and 5 in turn until the dig depth reaches
            // 2; the x 5 line spans columns 5 to 7.
            for (int i = 0; i < 20 && GUIGameInterface.Instance.GetDigDepth() < 2; i++)
            {
                MatchLine("Red", new[] { 0, 3, 5 }[i % 3], 2);
            }

            Assert.Equal(2, GUIGameInterface.Instance.GetDigDepth());
            Assert.True(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
        }

        [Fact]
        public void MatchingTheOrdersOneAfterAnotherWins()
        {
            StartLevel(4);
            string[] orders = { "Red", "Blue", "Green", "Yellow" };
            // GetOrderProgress counts the finished orders and also indexes the next colour in
            // orders, so each pass matches the current order. The third order (index 2, Green) is
            // made as a line of four; there are up to 12 tries.
            for (int i = 0; i < 12 && GUIGameInterface.Instance.GetOrderProgress() < 4; i++)
            {
                int order = GUIGameInterface.Instance.GetOrderProgress();
                MatchLine(orders[order], 0, 4, order == 2 ? 4 : 3);
            }

            Assert.True(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
        }

        [Fact]
        public void EndlessPlayNeverEnds()
        {
            StartLevel(9);
            // Thirty turns are spent before the line, more than the 20 moves level 0 has. Still
            // the round does not end and no popup opens.
            for (int i = 0; i < 30; i++)
            {
                Session.UseTurn();
            }
            MatchLine("Red", 0, 0);

            Assert.False(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
            Assert.Null(PopupName);
        }

        [Fact]
        public void ABombThatRunsDownEndsTheRound()
        {
            StartLevel(5);
            // A Bomb behaviour with range 1 to 1 goes on the piece at (7,7), away from the line at
            // row 0. After that one move the round ends with the NoValidMovesPopup showing the
            // bomb title.
            Board.Get(7, 7).GetActivePiece().SetBehaviourModification(Resources.Load<BehaviourModification>("BehaviourModifications/Bomb"),
                new BoardTemplate.Range { m_min = 1, m_max = 1 });
            MatchLine("Red", 0, 0);

            Assert.Equal("NoValidMovesPopup(Clone)", PopupName);
            Assert.Equal("A Bomb Went Off!", Commands.Find("NoValidMovesPopup(Clone)/Title").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void ATeamGatherRoundCountsWhatIsGatheredAndEndsWithItsReward()
        {
            StartLevel(0, "DailyChallenge");
            // Four Purple lines of three on rows 0, 2, 4 and 6 make twelve pieces in all, the
            // floor checked on the gather counter.
            for (int i = 0; i < 4; i++)
            {
                MatchLine("Purple", 0, 2 * i);
            }
            GameRuleMultiPlayGather rule = UnityEngine.Object.FindObjectOfType<GameRuleMultiPlayGather>();
            Assert.True(rule.TotalGatheredCounter.Get() >= 12);

            // Turns are spent until one is left, so the Red line is the round's last move and the
            // reward popup follows.
            while (GUIGameInterface.Instance.GetMovesRemaining() > 1)
            {
                Session.UseTurn();
            }
            MatchLine("Red", 0, 0);
            Assert.True(GameFlowCoordinator.Instance.IsMainPartOfRoundOver());
            Assert.Equal("TeamplayRewardDisplayController(Clone)", PopupName);

            Tap("TeamplayRewardDisplayController(Clone)/AcceptButton", 3f);
            // A daily challenge move popup may follow the reward; it is closed only when it is the
            // active one, so the test passes either way.
            if (PopupName == "FoundDailyChallengeMovePopup(Clone)")
            {
                Tap("FoundDailyChallengeMovePopup(Clone)/OkButton", 3f);
            }
            Assert.False(GameFlowCoordinator.Instance.IsRoundRunning());
            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
        }

        [Fact]
        public void ABoardWithNoMoveIsShuffledUntilItHasOne()
        {
            StartLevel(0);
            // Under StartLevel's pattern, level 0 has no move, as FindMove confirms. A panic
            // shuffle and one second of time give it one without opening a popup.
            Assert.False(UnityEngine.Object.FindObjectOfType<SearchTools>().FindMove(new System.Collections.Generic.List<GameBoardSpace>()));
            Board.DoPanicShuffle();
            EngineHost.RunFor(1f);

            Assert.True(UnityEngine.Object.FindObjectOfType<SearchTools>().FindMove(new System.Collections.Generic.List<GameBoardSpace>()));
            Assert.Null(PopupName);
        }

        [Fact]
        public void QuittingFromTheInGameSettingsBeforeAMoveReturnsToTheMap()
        {
            StartLevel(0);
            // Giving up before any move returns to the map with all 5 lives, unlike the give-up
            // after a move above.
            Tap("SettingsButton", 2f);
            Tap("InGameSettingsPopup(Clone)/GiveUpButton", 3f);

            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            Assert.Equal(5, SaveData.Instance.StatusModel.GetLives());
        }

        [Fact]
        public void WithTheUpgradeARechargingBoostOffersToBuyOneAndIsFreeOnceRecharged()
        {
            StartLevel(0);
            // With the permanent cooldown upgrade bought, tapping the recharging remove-piece
            // boost opens the recharge-or-buy popup, whose text starts with the time until the
            // boost is free.
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(true, "reduceCooldownRemovePiece");
            Tap("RemovePieceButton", 2f);
            Assert.Equal("RechargeOrPurchaseBoostPopup(Clone)", PopupName);
            Assert.StartsWith("Free again in", Commands.Find("RechargeOrPurchaseBoostPopup(Clone)/Description").GetComponent<tk2dTextMesh>().text);

            // Moving the regen time back 25 hours recharges the boost, and after one second the
            // popup is gone. Using the boost on (4,7) then leaves the soft currency where it was
            // read, so the use was free.
            SaveData.Instance.BoostModel.RemovePieceBoostRegenTime = DateTime.UtcNow.AddHours(-25);
            EngineHost.RunFor(1f);
            Assert.Null(PopupName);
            int beans = SaveData.Instance.StatusModel.SoftCurrency;
            Tap("RemovePieceButton", 2f);
            Tap("Board/Spaces/Space4_7", 4f);

            Assert.Equal(1, Session.GetBoostsUsedByType(BoostType.RemovePiece));
            Assert.Equal(beans, SaveData.Instance.StatusModel.SoftCurrency);
        }

        [Fact]
        public void TheBoostsRemoveATappedPieceAndSwapTwoTappedPieces()
        {
            StartLevel(0);
            // LeaveAMove keeps a move on the board, and 1000 soft currency is awarded before the
            // boosts are used.
            LeaveAMove();
            CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, 1000);
            Tap("RemovePieceButton", 2f);
            Tap("Board/Spaces/Space4_7", 4f);
            Assert.Equal(1, Session.GetBoostsUsedByType(BoostType.RemovePiece));

            // The swap boost takes two taps, (0,0) then (7,7). Neither boost spends a move, so all
            // 20 remain.
            Tap("SwapPiecesButton", 2f);
            Tap("Board/Spaces/Space0_0", 2f);
            Tap("Board/Spaces/Space7_7", 4f);
            Assert.Equal(1, Session.GetBoostsUsedByType(BoostType.SwapPieces));
            Assert.Equal(20, GUIGameInterface.Instance.GetMovesRemaining());
        }
    }
}
