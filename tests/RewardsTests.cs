/*
 * Tests the daily reward, the daily challenge and the achievements, partly by tapping through the
 * game and partly by calling its managers and session data directly to set up a board state or a
 * time. Move and Redefine let a test feed the achievement checks a single move's tallies or change
 * a target in place. StartWithProgress and CompleteLevels write completed levels into the save,
 * and a restart reloads them. Achievements are read by id from the save's achievement model, and
 * labels through Text, which gives null when nothing active has the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    /// <summary>The daily reward, the daily challenge and the achievements.</summary>
    public class RewardsTests : GameTest
    {

        private static LevelSessionData Session
        {
            // Fetched anew on each use, so it always reads the level session current at that
            // moment.
            get { return SessionData.Instance.GetCurrentLevelSessionData(); }
        }

        private void Run(string command, float waitSeconds = 1f)
        {
            // Runs a console command, then advances the engine, a second by default, so its
            // effects land before the next check.
            m_commands.Run(command);
            EngineHost.RunFor(waitSeconds);
        }

        private static AchievementInstance Achievement(string id)
        {
            return SaveData.Instance.AchievementsModel.AchievementsById[id];
        }

        private static string Text(string path)
        {
            GameObject go = GameObject.Find(path);
            // Null when no active object has the path, so tests can wait for a label to appear or
            // assert that it is absent.
            return go == null ? null : go.GetComponent<tk2dTextMesh>().text;
        }

        private static void CompleteLevels(int levelsCompleted)
        {
            for (int i = 0; i < levelsCompleted; i++)
            {
                // Level indexes 0 up to levelsCompleted - 1 are marked completed, in order; for 3
                // that is levels 0, 1 and 2.
                SaveData.Instance.ProgressModel.LevelCompleted(new LevelReference(null, i), 100, 1);
            }
        }

        /// <summary>A player who has completed the first levels starts the game (again).</summary>
        private static void StartWithProgress(int levelsCompleted)
        {
            StartGame();
            CompleteLevels(levelsCompleted);
            // Saved locally before the restart, so the restarted game loads this progress.
            SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
            RestartGame();
        }

        /// <summary>The player leaves the start screen for the map, once it has loaded.</summary>
        private void OpenMap()
        {
            EngineHost.RunFor(3f);
            Run("tap StartScreen/m_startButton", 2f);
        }

        /// <summary>The player opens the map and plays its first level.</summary>
        private void PlayFirstLevel()
        {
            OpenMap();
            Run("tap MapContentHolder/0");
            Run("tap PreGamePopup(Clone)/PlayButton", 2f);
            // A round must be running before a test feeds it moves or a win.
            Assert.True(GameFlowCoordinator.Instance.IsRoundRunning());
        }

        /// <summary>A move as the board makes it: its tallies start afresh, it clears what it clears, and the achievements hear it end.</summary>
        private static void Move(Action clears)
        {
            // Clearing first keeps one move's tallies from adding to the next, so HandlePostMove
            // reads only what this move did.
            Session.ClearCurrentMoveData();
            clears();
            AchievementUpdater.Instance.HandlePostMove();
        }

        /// <summary>Changes what an achievement asks for, as new achievement data would.</summary>
        private static void Redefine(string id, Action<AchievementDefinition> change)
        {
            AchievementDefinition definition = Achievement(id).GetAchievementDefinition();
            // The changed definition is set back on the same achievement, so later checks judge it
            // against the new target.
            change(definition);
            Achievement(id).SetAchievementDefinition(definition);
        }

        [Fact]
        public void DailyRewardCreditsTheBaseAndFriendBonusOnceADayByTheSavedClaimDate()
        {
            StartWithProgress(3);
            Assert.True(DailyRewardManager.Instance.GetIsDailyRewardAvailable());
            // Two friends play the game (the friends service is a stand-in that finds none).
            FriendData.Instance.Set("m_friendList", new List<PlayerStatusModel> { new PlayerStatusModel(), new PlayerStatusModel() });
            int beans = SaveData.Instance.StatusModel.SoftCurrency;
            Run("tap StartScreen/m_startButton", 2f);
            Run("tap DailyRewardPopup(Clone)/CollectButton", 2f);
            // Base reward 100 plus 10 per playing friend: with two friends, beans + 120.
            Assert.Equal(beans + 100 + 2 * 10, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.False(DailyRewardManager.Instance.GetIsDailyRewardAvailable());

            // The claim survives a restart because its date is saved.
            RestartGame();
            Assert.False(DailyRewardManager.Instance.GetIsDailyRewardAvailable());

            // Backdating the saved claim by a day and restarting makes the reward due again.
            SaveData.Instance.ProgressModel.DailyRewardLastClaimedDate = DateTime.UtcNow.AddDays(-1);
            SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
            RestartGame();
            Assert.True(DailyRewardManager.Instance.GetIsDailyRewardAvailable());
        }

        [Fact]
        public void MoveAchievementsCountWhatEachMoveDidAndShowTheirBannerInTheRound()
        {
            StartGame();
            PlayFirstLevel();
            GameBoard board = UnityEngine.Object.FindObjectOfType<GameBoard>();
            // The bottom row's eight pieces, cleared three in the first move and five in the
            // second.
            List<ActivePiece> pieces = Enumerable.Range(0, 8).Select(x => board.Get(x, 0).GetActivePiece()).ToList();
            // red_board's target is one above the most reds the board has yet held, so only the
            // refill move can reach it; dig_deep needs a depth of 1.
            Redefine("red_board", d => d.m_target = Session.GetHighestNumberOfPiecesOnBoardByPieceTypeName("RedPiece") + 1);
            Redefine("dig_deep", d => d.m_target = 1);

            Move(() =>
            {
                Session.AddClearModeSpaceCleared(30);
                Session.AddBombDefused(2);
                Session.AddSpecialMatch(new SpecialCombination(PieceModification.ModificationType.StripedHorizontal, PieceModification.ModificationType.Glowing));
                pieces.Take(3).ToList().ForEach(Session.AddPieceCleared);
            });
            // 30 of 50 spaces; two bombs defused in one move count as 1 toward defuse_bombs; a
            // striped-with-glowing match does not complete striped_pair.
            Assert.Equal("30/50", Achievement("clean_spaces").GetProgressAsString());
            Assert.Equal("1/5", Achievement("defuse_bombs").GetProgressAsString());
            Assert.Equal("3/500", Achievement("clear_500_pieces").GetProgressAsString());
            Assert.False(Achievement("striped_pair").IsComplete);
            Assert.False(Achievement("red_board").IsComplete);
            Assert.False(Achievement("dig_deep").IsComplete);
            Assert.Null(GameObject.Find("AchievementBanners/AchievementBanner(Clone)"));

            Move(() =>
            {
                Session.AddClearModeSpaceCleared(20);
                Session.AddSpecialMatch(new SpecialCombination(PieceModification.ModificationType.StripedVertical, PieceModification.ModificationType.StripedHorizontal));
                pieces.Skip(3).ToList().ForEach(Session.AddPieceCleared);
            });
            // 20 more spaces make 50 of 50, the striped pair completes striped_pair, and five more
            // pieces bring the count to 8.
            Assert.True(Achievement("clean_spaces").IsComplete);
            Assert.True(Achievement("striped_pair").IsComplete);
            Assert.Equal("8/500", Achievement("clear_500_pieces").GetProgressAsString());
            Assert.Equal("Stripes Together", Text("AchievementBanners/AchievementBanner(Clone)/Name"));

            // Refills bring more reds onto the board than it held before; the digger reaches its depth.
            board.GetComponent<Digger>().Set("m_height", 1);
            PieceType red = Resources.Load<PieceType>("PieceTypes/RedPiece");
            // Sixteen pieces on rows 1 and 2 turn red: i % 8 gives the column and 1 + i / 8 the
            // row, so i = 9 is column 1 of row 2.
            Move(() => Enumerable.Range(0, 16).ToList().ForEach(i => board.Get(i % 8, 1 + i / 8).GetActivePiece().SetUp(red, 1f, false)));
            Assert.True(Achievement("red_board").IsComplete);
            Assert.True(Achievement("dig_deep").IsComplete);
        }

        [Fact]
        public void RoundAchievementsReadTheWonRoundAsItEndsAndTheirBannersShowBackOnTheMap()
        {
            StartGame();
            PlayFirstLevel();
            // Scores 25000 points and records one boost and one continue before the win, for the
            // round-end achievements to read.
            Session.ScorePoints(25000, null, BoardEffects.EffectColor.None);
            Session.AddBoostUsed(BoostType.RemovePiece, false);
            Session.AddContinueUsed();

            GameFlowCoordinator.Instance.StartCoroutine(GameFlowCoordinator.Instance.LevelWonCoroutine());
            // The win coroutine is started directly; up to 180 seconds are allowed for its
            // end-of-round sequence to finish.
            RunUntil(() => !GameFlowCoordinator.Instance.IsRoundRunning(), 180f);

            foreach (string id in new[] { "score_20000", "use_a_boost", "keep_going", "first_level" })
            {
                Assert.True(Achievement(id).IsComplete, id);
            }
            Assert.Equal("1/3", Achievement("moves_to_spare").GetProgressAsString());
            Assert.Equal("0/10", Achievement("ten_levels").GetProgressAsString());
            // The banners are awaited back on the map rather than in the ended round.
            RunUntil(() => Text("AchievementBanners/AchievementBanner(Clone)/Name") != null, 30f);
            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
        }

        [Fact]
        public void DateAndTimeAchievementsCountPlayOnTheirDayTimeAndMoonPhase()
        {
            StartGame();
            // A win on tomorrow's weekday does not count; the one on today's weekday does, giving
            // 1 of 3.
            Redefine("weekend_winner", d => d.m_dayOfWeek = DateTime.Now.AddDays(1).DayOfWeek);
            AchievementUpdater.Instance.HandleRoundWinConditionsMet();
            Redefine("weekend_winner", d => d.m_dayOfWeek = DateTime.Now.DayOfWeek);
            AchievementUpdater.Instance.HandleRoundWinConditionsMet();
            Assert.Equal("1/3", Achievement("weekend_winner").GetProgressAsString());

            // night_owl asks for the coming hour, not yet played; full_moon first asks for the
            // phase fifteen days on, so neither completes at that check.
            Redefine("night_owl", d => d.m_timeOfDayHours = DateTime.Now.AddHours(1).Hour);
            Redefine("full_moon", d => d.m_moonPhase = TimeUtils.GetMoonPhaseForDate(DateTime.Now.AddDays(15)));
            AchievementUpdater.Instance.HandleRoundEnd();
            // Setting today's phase and checking again leaves full_moon incomplete, because date
            // and time achievements are checked once a day.
            Redefine("full_moon", d => d.m_moonPhase = TimeUtils.GetMoonPhaseForDate(DateTime.Now));
            AchievementUpdater.Instance.HandleRoundEnd();
            Assert.False(Achievement("night_owl").IsComplete);
            Assert.False(Achievement("full_moon").IsComplete, "today was checked already");

            // Backdating the last check by a day lets the next round end check again, and today's
            // phase now completes full_moon.
            SaveData.Instance.AchievementsModel.Set("m_timeThatDateAndTimeAchievementsLastChecked", DateTime.Now.AddDays(-1));
            AchievementUpdater.Instance.HandleRoundEnd();
            Assert.True(Achievement("full_moon").IsComplete);

            // The session began two hours ago: the hour before now lies within it.
            SessionData.Instance.GetPlayerSessionData().Set("m_timeCurrentSessionStarted", DateTime.Now.AddHours(-2));
            Redefine("night_owl", d => d.m_timeOfDayHours = DateTime.Now.AddHours(-1).Hour);
            AchievementUpdater.Instance.HandleRoundEnd();
            Assert.True(Achievement("night_owl").IsComplete);
        }

        [Fact]
        public void ACompletedAchievementsRewardIsClaimedOnceFromTheList()
        {
            StartGame();
            OpenMap();
            // The debug panel completes the area: the achievements recheck, and the first level's completes.
            Run("press DEBUG");
            Run("press PROGRESS");
            Run("press Complete current area");
            Run("press CLOSE");
            Assert.True(Achievement("first_level").IsComplete);
            // The recheck stamps today as the date of the last check.
            Assert.Equal(DateTime.Now.Date, SaveData.Instance.AchievementsModel.GetTimeAchievementsLastChecked().Date);
            // Its banner waits for the end of the next level.
            Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AchievementBanner), true));

            int beans = SaveData.Instance.StatusModel.SoftCurrency;
            Run("tap Achievements/AchievementsButton");
            Assert.Equal("1/1", Text("ShowAchievementsPopup(Clone)/Content/AchievementRow(Clone)/Progress"));
            Run("tap ShowAchievementsPopup(Clone)/Content/AchievementRow(Clone)/ClaimButton");
            Run("tap ShowAchievementsPopup(Clone)/CloseButton");
            // Claiming pays first_level's 100 soft currency, and the toaster's count disappears
            // once nothing is left to claim.
            Assert.Equal(beans + 100, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.Null(GameObject.Find("Achievements/Toaster/Number"));

            // After a restart the claim is remembered: the row reads Claimed, and tapping its
            // claim button pays nothing.
            RestartGame();
            OpenMap();
            // The daily reward is collected first, so beans is read after its credit.
            Run("tap DailyRewardPopup(Clone)/CollectButton", 2f);
            beans = SaveData.Instance.StatusModel.SoftCurrency;
            Run("tap Achievements/AchievementsButton");
            Assert.True(Achievement("first_level").HasPlayerClaimedReward);
            Assert.Equal("Claimed", Text("ShowAchievementsPopup(Clone)/Content/AchievementRow(Clone)/Claimed"));
            Run("tap ShowAchievementsPopup(Clone)/Content/AchievementRow(Clone)/ClaimButton");
            Assert.Equal(beans, SaveData.Instance.StatusModel.SoftCurrency);
        }

        [Fact]
        public void DailyChallengeBoardMovesOnWithEachNewUtcDay()
        {
            StartGame();
            MapTemplate boards = Resources.Load<MapTemplate>("Areas/DailyChallengeMapTemplate");
            // Today's board is the template's index 0 and tomorrow's is index 1.
            Assert.Equal(boards.GetBoardForLevelIndex(0), DailyChallengeManager.Instance.GetTodaysLevel());
            Assert.Equal(boards.GetBoardForLevelIndex(1), DailyChallengeManager.Instance.GetTomorrowsLevel());

            // A pause and resume within the same day keep board 0.
            EngineHost.Broadcast("OnApplicationPause", true);
            EngineHost.Broadcast("OnApplicationPause", false);
            Assert.Equal(0, DailyChallengeManager.Instance.GetTodaysBoardIndex());

            EngineHost.Broadcast("OnApplicationPause", true);
            // The last session end is written a day back, in UTC ticks, between pause and resume;
            // the resume then moves today's board on to index 1.
            PlayerPrefsWrapper.SetString("LastSessionEnded", DateTime.UtcNow.AddDays(-1).Ticks.ToString());
            EngineHost.Broadcast("OnApplicationPause", false);
            Assert.Equal(boards.GetBoardForLevelIndex(1), DailyChallengeManager.Instance.GetTodaysLevel());
        }

        [Fact]
        public void TheDailyChallengeOpensNearItsLevelPlaysTodaysBoardAndKeepsTheMovesFoundWhileTheServerCannotTakeThem()
        {
            StartGame();
            SaveData.Instance.StartCoroutine(ParseStateManager.Instance.LogIn());
            // The challenge's server calls need a logged-in player, so the test waits for the
            // log-in and for the save to be idle.
            RunUntil(() => ParseStateManager.Instance.IsLoggedInToParse && !SaveData.Instance.IsBusy, 10f);
            OpenMap();
            // Completes levels 0 to 8; the tutorial below is then asked for with level 8, the last
            // of them.
            CompleteLevels(9);

            // Back on the map after a level near the challenge's level, its tutorial opens the challenge.
            GameFlowCoordinator.Instance.StartCoroutine(TeamplayUnlockHandler.Instance.TryShowTeamPlayTutorial(new LevelReference(null, 8)));
            EngineHost.RunFor(1f);
            Run("tap DailyChallengeTutorialPopup(Clone)/OpenButton");
            // With nothing banked yet, the claim button reads No moves to claim.
            Assert.Equal("No moves to claim", Text("PlayTeamGameController(Clone)/ClaimMovesButton/Label"));
            Run("tap PlayTeamGameController(Clone)/PlayButton", 2f);
            LevelReference challenge = SelectedLevel.Instance.Get();
            Assert.True(GameFlowCoordinator.Instance.IsRoundRunning());
            Assert.Equal(DailyChallengeManager.Instance.GetTodaysLevel(), challenge.GetBoard());
            // The challenge round plays today's board, and its level is not tracked.
            Assert.False(challenge.GetShouldTrack());

            // The end of the challenge's round: the moves tutorial, then a move is found and shown.
            GameFlowCoordinator.Instance.StartCoroutine(TeamplayUnlockHandler.Instance.TryShowTeamPlayTutorial(challenge));
            Run("tap DailyChallengeMovesTutorialPopup(Clone)/OkButton");
            // A found move shows as + 1 in its popup, which closes by itself within five seconds.
            Assert.True(FindTeamMoveHandler.Instance.TryFindMove());
            GameFlowCoordinator.Instance.StartCoroutine(FindTeamMoveHandler.Instance.TryShowDailyMovePopup());
            EngineHost.RunFor(1f);
            Assert.Equal("+ 1", Text("FoundDailyChallengeMovePopup(Clone)/Moves/Found/Count"));
            EngineHost.RunFor(5f);
            Assert.Null(UIPopupManager.Instance.ActivePopup);
            GameFlowCoordinator.Instance.QuitCurrentRound();
            EngineHost.RunFor(3f);

            // The server's reconcile call fails (a stand-in): the move stays banked, to claim later.
            Assert.Equal(1, SaveData.Instance.StatusModel.BankedMoves);
            Run("tap DailyChallenge/DailyChallengeButton");
            // The banked move appears on the claim button as Claim 1 moves, and claiming it with
            // no server answering leaves it banked.
            Assert.Equal("Claim 1 moves", Text("PlayTeamGameController(Clone)/ClaimMovesButton/Label"));
            Run("tap PlayTeamGameController(Clone)/ClaimMovesButton", 2f);
            Assert.Equal(1, SaveData.Instance.StatusModel.BankedMoves);
        }
    }
}
