/*
 * Drives the game through the Player's text commands and direct calls to check eight features end
 * to end: the app-rating prompt's conditions and saved answers, the menu upgrades tutorial, a
 * board tutorial built in code, the tutorials of the first and fourth levels, lives reminders on
 * pause, Russian texts and font, postcard sharing, and the splash picture. Each test starts from a
 * fresh engine and empty data folder given by GameTest, and RestartGame keeps that folder, so
 * whatever a test asserts after a restart must have been saved. Commands go through Run in order,
 * and each "wait" lets simulated time pass before the next assertion.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class ExtrasTests : GameTest
    {

        /// <summary>
        /// Hands each line to the Player's commands in the given order, so a "wait" finishes before
        /// the next tap is taken.
        /// </summary>
        private void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                m_commands.Run(line);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the tutorial character's speech object is absent,
        /// which lets a test assert that no tutorial text is showing.
        /// </summary>
        private static string Speech()
        {
            GameObject speech = GameObject.Find("TutorialCharacter/Character/m_speechText");
            return speech == null ? null : speech.GetComponent<tk2dTextMesh>().text;
        }

        /// <summary>
        /// True when GetPressBlocker finds no reason: the object is active, the item and any
        /// collider are enabled, and an enabled UI camera views its layer, or no UI camera views
        /// that layer at all.
        /// </summary>
        private static bool Pressable(string path)
        {
            return tk2dUIManager.Instance.GetPressBlocker(Commands.Find(path).GetComponent<tk2dUIItem>()) == null;
        }

        [Fact]
        public void TheReviewMessageComesOnlyToAPlayerWhoHasPlayedLongAndFarAndItsAnswersAreKept()
        {
            StartGame();
            RunUntil(() => AskForReview.Instance.GetIsEnabled(), 10f);
            Assert.False(AskForReview.Instance.GetShouldShowMessage());

            // Level index 14 completed and a first session 73 hours ago is a state in which the
            // prompt should show; before this, it should not.
            SaveData.Instance.ProgressModel.LevelCompleted(new LevelReference(null, 14), 100, 1);
            SaveData.Instance.ProgressModel.FirstSessionBeganDateTime = DateTime.UtcNow.AddHours(-73);
            Assert.True(AskForReview.Instance.GetShouldShowMessage());
            // Resuming is what queues the prompt, so exactly one ReviewMessage is expected to be
            // pending afterwards.
            Run("resume", "wait 1");
            Assert.Single(MessageManager.Instance.GetPendingMessages(), m => m.MessagePrefab.name == "ReviewMessage");

            // RemindMeLater both removes the pending message and turns the show condition off
            // again.
            AskForReview.Instance.HandleUserResponse(AskForReviewResponse.RemindMeLater, "ASK_FOR_REVIEW_MESSAGE");
            Assert.DoesNotContain(MessageManager.Instance.GetPendingMessages(), m => m.MessagePrefab.name == "ReviewMessage");
            Assert.False(AskForReview.Instance.GetShouldShowMessage());

            AskForReview.Instance.HandleUserResponse(AskForReviewResponse.OK, "ASK_FOR_REVIEW_MESSAGE");
            Assert.Equal("market://details?id=com.example.app", Application.OpenedUrls.Last());
            // Restarting on the same data folder shows that the OK answer was saved, not only held
            // in memory.
            RestartGame();
            Assert.True(AskForReview.Instance.GetHasEverReviewedApp());
            AskForReview.Instance.HandleUserResponse(AskForReviewResponse.NeverAskAgain, "ASK_FOR_REVIEW_MESSAGE");
            Assert.True(AskForReview.Instance.GetHasEverReviewedApp());
        }

        [Fact]
        public void TheUpgradesTutorialWalksFromThePreGamePopupThroughTheShopAndBack()
        {
            StartGame();
            Run("wait 3", "tap StartScreen/m_startButton", "wait 2", "tap MapContentHolder/0", "wait 1");
            MenuTutorial tutorial = Resources.Load<MenuTutorial>("Tutorials/PermanentUpgrades");
            // Records the screen colliders enabled before the tutorial, including those on
            // inactive objects, so the end of the test can check that the tutorial enables each of
            // them again.
            Collider[] unlocked = GameObject.Find("Bootstrap/Screens").GetComponentsInChildren<Collider>(true).Where(c => c.enabled).ToArray();
            MenuTutorialRunner.Instance.ShowTutorial(tutorial);
            Run("wait 1");

            Assert.Equal("Finding this one tricky? Permanent upgrades help on every level.", Speech());
            Assert.False(Pressable("PreGamePopup(Clone)/PlayButton"));
            Run("tap m_continueButton", "wait 1");
            Assert.Equal("Let's take a look in the shop.", Speech());
            Run("tap m_continueButton", "wait 1");

            Assert.Equal("ShopScreen", UIScreenManager.Instance.ActiveScreen.name);
            Assert.NotNull(GameObject.Find("TutorialFinger"));
            HighlightableHudElement[] icons = UnityEngine.Object.FindObjectsOfType<HighlightableHudElement>();
            // Only the icon named SHOP_ICON_pack_increase_life_cap keeps its collider enabled; for
            // every other icon it must be disabled.
            Assert.All(icons, icon => Assert.Equal(icon.GetName() == "SHOP_ICON_pack_increase_life_cap", icon.GetUIItem().GetComponent<Collider>().enabled));
            Assert.False(Pressable("ShopScreen/BackButton"));

            Run("tap ShopPackTile(Clone)/InfoButton", "wait 1");
            Assert.Equal("More Lives lets you hold 3 more lives, for good. Buy it whenever you are ready.", Speech());
            Run("tap m_continueButton", "wait 1");

            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            Assert.Equal("PreGamePopup(Clone)", UIPopupManager.Instance.ActivePopup.name);
            Assert.False(MenuTutorialRunner.Instance.GetIsTutorialRunning());
            Assert.Null(GameObject.Find("TutorialFinger"));
            Assert.All(unlocked, c => Assert.True(c.enabled));
            Assert.True(SaveData.Instance.TutorialProgressModel.GetIsTutorialComplete("Menu_PermanentUpgrades"));
            Run("tap PreGamePopup(Clone)/CloseButton", "wait 1");
            Assert.Null(UIPopupManager.Instance.ActivePopup);
        }

        [Fact]
        public void ABoardTutorialAllowsOnlyItsOwnSwapsAndIsSavedOnceFinished()
        {
            StartGame();
            // A level built in code with a text step and then a one-second wait, so no level asset
            // is needed.
            BoardTemplate level = ScriptableObject.CreateInstance<BoardTemplate>();
            level.name = "TutorialLevel";
            level.m_tutorialSteps = new[]
            {
                new BoardTutorialRunner.TutorialStep { m_action = BoardTutorialRunner.StepAction.ShowText, m_textKeys = new[] { "tutorial_upgrades_shop" } },
                new BoardTutorialRunner.TutorialStep { m_action = BoardTutorialRunner.StepAction.Wait, m_waitTime = 1f }
            };
            BoardTutorialRunner.Instance.RunTutorial(level);
            Run("wait 0.5");

            Assert.Equal("Let's take a look in the shop.", Speech());
            Assert.False(BoardTutorialRunner.Instance.IsSwapAllowed(0, 0, 1, 0));
            Run("tap m_continueButton", "wait 0.5");
            // After half a second the one-second Wait step has not finished, so the tutorial is
            // still running.
            Assert.True(BoardTutorialRunner.Instance.GetIsTutorialRunning());
            Run("wait 1");

            Assert.False(BoardTutorialRunner.Instance.GetIsTutorialRunning());
            Assert.True(BoardTutorialRunner.Instance.IsSwapAllowed(0, 0, 1, 0));
            // The saved id is "Board_" followed by the level's name, here "Board_TutorialLevel".
            Assert.True(SaveData.Instance.TutorialProgressModel.GetIsTutorialComplete("Board_TutorialLevel"));
        }

        [Fact]
        public void TheFirstLevelTeachesItsSwapAndTheFourthLevelsPopupTheUpgradesEachOnceEvenAfterARestart()
        {
            StartGame();
            Run("wait 3", "tap StartScreen/m_startButton", "wait 2", "tap MapContentHolder/0", "wait 1", "tap PlayButton", "wait 3");
            Assert.Equal("Welcome! Line up three or more pieces of one colour to brew a potion.", Speech());
            Run("tap m_continueButton", "wait 0.5", "tap m_continueButton", "wait 0.5");
            Assert.False(BoardTutorialRunner.Instance.IsSwapAllowed(0, 0, 1, 0));
            // Drags the piece at Space3_4 by 72 pixels along x and 0 along y, then waits for the
            // swap and its matches to settle.
            Run("drag Space3_4 72 0", "wait 4");
            Assert.StartsWith("Well done!", Speech());
            Run("tap m_continueButton", "wait 0.5");
            Assert.False(BoardTutorialRunner.Instance.GetIsTutorialRunning());
            Assert.True(SessionData.Instance.GetCurrentLevelSessionData().GetScore() > 0);

            Run("quit");
            RestartGame();
            // Level index 3, the fourth level, shows the upgrades text on its first visit after
            // the restart.
            GameFlowCoordinator.Instance.SelectLevel(new LevelReference(null, 3));
            Run("wait 1");
            Assert.Equal("Finding this one tricky? Permanent upgrades help on every level.", Speech());

            Run("quit");
            RestartGame();
            GameFlowCoordinator.Instance.SelectLevel(new LevelReference(null, 3));
            Run("wait 1", "tap PreGamePopup(Clone)/CloseButton", "wait 1");
            // Opening level index 0 again, after further restarts, must show no tutorial text,
            // because the first level's tutorial is already saved as done.
            GameFlowCoordinator.Instance.SelectLevel(new LevelReference(null, 0), true);
            Run("wait 3");
            Assert.Null(Speech());
            Assert.False(BoardTutorialRunner.Instance.GetIsTutorialRunning());
            // Each tutorial id appears once, in this order, even though both levels were visited
            // more than once.
            Assert.Equal(new[] { "Board_Level001", "Menu_PermanentUpgrades" }, SaveData.Instance.TutorialProgressModel.m_completedTutorialIds);
        }

        [Fact]
        public void GoingToTheBackgroundWithLivesToRegainSchedulesTheirReminderAndComingBackOrStartingAgainCancelsIt()
        {
            StartGame();
            PlayerStatusModel status = SaveData.Instance.StatusModel;
            status.Lives = 2;
            status.RegenFromTime = DateTime.UtcNow;
            // Counts what is already scheduled so that only the notification scheduled by this
            // pause is taken; Single fails if there is none or more than one.
            int before = EtceteraAndroid.Scheduled.Count;

            Run("pause");
            EtceteraAndroid.ScheduledNotification reminder = EtceteraAndroid.Scheduled.Skip(before).Single(n => n.Title == "Your lives are full!");
            // 90 * 60 = 5400 seconds, at least an hour and a half from now.
            Assert.True(reminder.SecondsFromNow >= 90 * 60);

            Run("resume");
            Assert.Contains(reminder.Id, EtceteraAndroid.Cancelled);

            Run("pause");
            // The second pause schedules a new reminder, and the cancel is checked on a fresh
            // start instead of on a resume.
            reminder = EtceteraAndroid.Scheduled.Last(n => n.Title == "Your lives are full!");
            RestartGame();
            Assert.Contains(reminder.Id, EtceteraAndroid.Cancelled);
        }

        [Fact]
        public void ARussianDeviceGetsTheRussianTextsInTheCyrillicFont()
        {
            // The previous UI culture is kept and restored in the finally block, so the Russian
            // setting cannot leak into later tests, which run one after another.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            try
            {
                StartGame();
                Run("wait 3", "tap StartScreen/QuitButton", "wait 1");
                Assert.Equal("Уже уходите?", Commands.Find("MessagePopup(Clone)/Title").GetComponent<tk2dTextMesh>().text);

                Run("tap CancelButton", "tap StartScreen/m_startButton", "wait 2", "tap Settings/SettingsButton", "wait 1");
                Assert.Equal("CyrillicFont", Commands.Find("SettingsPopup(Clone)/CloseButton/Label").GetComponent<tk2dTextMesh>().font.name);
                JObject english = JObject.Parse(Resources.Load<TextAsset>("LanguageData").text);
                // Every "Key" property in the LanguageData asset must resolve in the Russian
                // texts; the key is the failure message, so a missing one is named.
                Assert.All(english.Descendants().OfType<JProperty>().Where(p => p.Name == "Key"), key => Assert.True(LanguageProvider.Instance.NamedTextKeyExists((string)key.Value), (string)key.Value));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ANativelySharedPostcardKeepsItsImageForTheReceivingAppUntilTheSharerGoes()
        {
            StartGame();
            Run("wait 5", "tap StartScreen/m_startButton", "wait 3", "tap PostcardButton", "wait 1", "tap ShareButton", "wait 2");

            // The key of the last shared image is the path of its file on disk.
            string image = EtceteraAndroid.SharedImages.Last().Key;
            Assert.Equal("Postcard Shared!", Commands.Find("MessagePopup(Clone)/Title").GetComponent<tk2dTextMesh>().text);
            Assert.True(File.Exists(image));
            // Destroying the sharer at once, instead of at the end of the frame, lets the next
            // line see the file already gone.
            UnityEngine.Object.DestroyImmediate(SocialSharer.Instance);
            Assert.False(File.Exists(image));
        }

        [Fact]
        public void TheSplashShowsTheFunnyPictureThatTheLastRunSaved()
        {
            StartGame();
            // The picture's filename is read only once the asset catalogue has initialised.
            RunUntil(() => AssetVersionCatalogue.Instance.Initialised, 10f);
            string saved = PlayerPrefsWrapper.GetString("FunnyPictureFilename");
            Assert.True(File.Exists(saved));

            // A restart done by hand instead of with RestartGame, which would wait for the start
            // screen, so the splash can be inspected after only a tenth of a second.
            EngineHost.Reset();
            PlayerPrefs.Reload();
            Scenes.Start();
            EngineHost.RunFor(0.1f);
            // Inactive children are searched too, so the renderer is found even while it is
            // hidden.
            Renderer picture = UnityEngine.Object.FindObjectOfType<LoadInToGame>().GetComponentInChildren<Renderer>(true);
            Assert.Equal(64, picture.sharedMaterial.mainTexture.width);
        }
    }
}
