/*
 * Boots the game through its scenes and checks the start screen, map navigation, the lives button,
 * map scrolling, area gates, the friend gate, the daily reward and colour boosts before a level.
 * Boot starts the scenes and runs five seconds so the start screen is up before its button is
 * tapped. The later tests use StartAtProgress with a count of completed levels instead, after
 * which the daily reward popup must be collected before the map can be used. Popups are checked
 * through ActivePopupName, which is null when none shows.
 */
using System.IO;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class MapTests : GameTest
    {

        private static void Boot()
        {
            Scenes.Start();
            EngineHost.RunFor(5f);
        }

        [Fact]
        public void StartButtonOpensTheMapWhereTheCurrentLevelOffersItsPreGamePopup()
        {
            Boot();
            Tap("StartScreen/m_startButton", 2f);

            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            // Level nodes are named from 0 while their labels count from 1: node 0 reads "1".
            Assert.Equal("1", Commands.Find("Area1Map/MapUI/MapContentHolder/0/Number").GetComponent<tk2dTextMesh>().text);

            // Node 1 is not yet reached, so tapping it opens nothing; node 0, the current level,
            // opens the pre-game popup.
            Tap("MapContentHolder/1");
            Assert.Null(ActivePopupName());

            Tap("MapContentHolder/0");
            Assert.Equal("PreGamePopup(Clone)", ActivePopupName());
            Tap("PreGamePopup(Clone)/CloseButton");
            Assert.Null(ActivePopupName());
        }

        [Fact]
        public void TheLivesButtonOffersARefillWithNoLivesLeftAndOtherwiseSaysWhenItWill()
        {
            Boot();
            Tap("StartScreen/m_startButton", 2f);
            // With four lives left the button only explains that a refill comes later; once lives
            // are set to zero it opens the lives popup.
            SaveData.Instance.StatusModel.Lives = 4;

            Tap("LivesButton");
            Assert.Equal("You still have lives to play! A refill is offered once they run out.",
                Commands.Find("CannotGetLivesPopup(Clone)/Text").GetComponent<tk2dTextMesh>().text);
            Tap("CannotGetLivesPopup(Clone)/OkButton");

            SaveData.Instance.StatusModel.Lives = 0;
            Tap("LivesButton");
            Assert.Equal("LivesPopup(Clone)", ActivePopupName());
        }

        [Fact]
        public void DraggingTheMapScrollsItWithinItsExtents()
        {
            Boot();
            Tap("StartScreen/m_startButton", 2f);
            Transform world = GameObject.Find("Area1Map/MapWorld").transform;
            // The map scrolls along z, so its world's z is sampled before and after the drags.
            float before = world.position.z;

            m_commands.Run("drag MapUI/MapScroller 0 -150");
            EngineHost.RunFor(2f);
            float after = world.position.z;
            // A far larger drag overshoots the map's end, and the map settles at its near extent,
            // matched to three decimal places.
            m_commands.Run("drag MapUI/MapScroller 0 -3000");
            EngineHost.RunFor(2f);

            Assert.True(after < before, "dragging down moves the map on, towards its later levels");
            Assert.Equal(GameObject.Find("Area1Map/ExtentsNear").transform.position.z, world.position.z, 3);
        }

        [Fact]
        public void AStartResumesInTheCurrentAreaAndItsGatesLeadBetweenAreas()
        {
            StartAtProgress(5);
            // Five completed levels resume in Area2: only the splash, bootstrap and Area2 scenes
            // are loaded.
            Assert.Equal(new[] { Scenes.Splash, "Bootstrap", "Area2Map" }, EngineHost.LoadedScenes);
            Tap("StartScreen/m_startButton", 2f);
            Tap("DailyRewardPopup(Clone)/CollectButton", 2f);

            // Area2's gate leads back to Area1, whose first node is 0; Area1's gate leads forward
            // again to Area2, whose first node is 5, so node numbers run on across areas.
            Tap("MapContentHolder/WorldGate(Clone)/Gate/GateButton", 3f);
            Assert.NotNull(GameObject.Find("Area1Map/MapUI/MapContentHolder/0"));
            Tap("MapContentHolder/WorldGate(Clone)/Gate/GateButton", 3f);
            Assert.NotNull(GameObject.Find("Area2Map/MapUI/MapContentHolder/5"));
        }

        [Fact]
        public void FriendGateHoldsTheNextAreasFirstLevelButLetsASpenderThrough()
        {
            StartAtProgress(5);
            Tap("StartScreen/m_startButton", 2f);
            Tap("DailyRewardPopup(Clone)/CollectButton", 2f);

            // Node 5, the first level of Area2, is held by the friend gate; after waiting, a
            // tracked spend of one dollar lets the same tap reach the pre-game popup.
            Tap("MapContentHolder/5");
            Assert.Equal("FriendGateDisplayPopup(Clone)", ActivePopupName());
            Tap("FriendGateDisplayPopup(Clone)/WaitButton");

            SaveData.Instance.ProgressModel.TrackedPlayerSpendInDollars = 1.0;
            Tap("MapContentHolder/5");
            Assert.Equal("PreGamePopup(Clone)", ActivePopupName());
        }

        [Fact]
        public void DailyRewardWhenDueIsCollectedBeforeTheMapOpens()
        {
            // Three completed levels make the reward due: it shows over the start screen, and the
            // map opens only after collecting it credits 100 soft currency.
            StartAtProgress(3);
            int softCurrency = SaveData.Instance.StatusModel.SoftCurrency;

            Tap("StartScreen/m_startButton", 2f);
            Assert.Equal("DailyRewardPopup(Clone)", ActivePopupName());
            Assert.Equal("StartScreen", UIScreenManager.Instance.ActiveScreen.name);
            Tap("DailyRewardPopup(Clone)/CollectButton", 2f);

            Assert.Equal("MapScreen", UIScreenManager.Instance.ActiveScreen.name);
            Assert.Equal(softCurrency + 100, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.False(DailyRewardManager.Instance.GetIsDailyRewardAvailable());
        }

        [Fact]
        public void FromTheirUnlockLevelColourBoostsAreOfferedBeforeALevelAndTheChosenOneIsChargedAndShownInTheRound()
        {
            StartAtProgress(4);
            Tap("StartScreen/m_startButton", 2f);
            Tap("DailyRewardPopup(Clone)/CollectButton", 2f);
            int softCurrency = SaveData.Instance.StatusModel.SoftCurrency;

            Tap("MapContentHolder/2");
            // Node 2 offers the red boost but not yellow, and node 4 offers yellow but not blue,
            // so each colour appears from its own level on.
            Assert.NotNull(GameObject.Find("PreGamePopup(Clone)/Boosts/RedImp"));
            Assert.Null(GameObject.Find("PreGamePopup(Clone)/Boosts/YellowImp"));
            Tap("PreGamePopup(Clone)/CloseButton");
            Tap("MapContentHolder/4");
            Assert.NotNull(GameObject.Find("PreGamePopup(Clone)/Boosts/YellowImp"));
            Assert.Null(GameObject.Find("PreGamePopup(Clone)/Boosts/BlueImp"));

            Tap("PreGamePopup(Clone)/Boosts/RedImp/Button");
            // Choosing the red boost charges 300 soft currency at once, before play starts.
            Assert.Equal(softCurrency - 300, SaveData.Instance.StatusModel.SoftCurrency);
            Tap("PreGamePopup(Clone)/PlayButton", 2f);
            // The chosen boost is carried into the round's session data, and only its own marker
            // shows on the game screen.
            Assert.Equal("RedPiece", SessionData.Instance.GetCurrentLevelSessionData().GetSelectedPreGameBoost().GetPieceType().name);
            Assert.NotNull(GameObject.Find("GameScreen/ActiveBoost/RedImp"));
            Assert.Null(GameObject.Find("GameScreen/ActiveBoost/YellowImp"));
        }
    }
}
