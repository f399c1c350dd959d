/*
 * Exercises map-level features of a running game: downloaded kill switches, bottle sloshing, the
 * minimum-version check, the timed event area, tappable imps and gems sent from a watch. Most
 * tests begin with OpenMap, which starts the game unless told it already has, waits for the area
 * map and taps start. Tests that must change save data between start-up and the map, as the imps
 * test does, call StartGame themselves and pass true. Values the game reads at start-up, such as
 * the fetched config value, the event window and the watch value, are set before StartGame.
 */
using System;
using System.IO;
using System.Linq;
using Parse;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class MapLifeTests : GameTest
    {


        private void OpenMap(bool started = false)
        {
            // started is true when the caller has already called StartGame, so the game is not
            // started twice.
            if (!started)
            {
                StartGame();
            }
            RunUntil(() => AreaMap.Instance != null, 10f);
            m_commands.Run("tap StartScreen/m_startButton");
            EngineHost.RunFor(3f);
        }

        [Fact]
        public void ReloadedKillSwitchDataTurnsItsFeatureOff()
        {
            OpenMap();
            Assert.True(AskForReview.Instance.GetIsEnabled());

            DownloadableAsset killSwitches = AssetVersionCatalogue.Instance.GetAssetFromName("KillSwitchData");
            // Overwrites the downloaded kill-switch file with one that disables ask-for-review,
            // then reloads all downloaded assets from the debug panel, so the check below sees the
            // reloaded value.
            File.WriteAllText(killSwitches.GetPath(), "{\"m_data\": {\"ASK_FOR_REVIEW_ENABLED\": false}}");
            m_commands.Run("press debug");
            EngineHost.RunFor(0.2f);
            m_commands.Run("press Reload All Downloaded Assets");
            EngineHost.RunFor(0.2f);

            Assert.False(AskForReview.Instance.GetIsEnabled());
        }

        [Fact]
        public void AStillDeviceDoesNotSloshTheMapsBottles()
        {
            OpenMap();

            Assert.NotNull(GameObject.Find("Area1Map/MapWorld/Bottle1"));
            // With the map just open and nothing moving the device, neither a vertical nor a
            // horizontal bump is reported.
            Assert.False(SetLiquidAngle.Instance.WasVerticalBump() || SetLiquidAngle.Instance.WasHorizontalBump());
        }

        [Theory]
        [InlineData(3.0, true)]
        [InlineData(2.318, false)]
        [InlineData(1.5, false)]
        public void OnlyAVersionBelowTheConfigMinimumIsAskedToUpdate(double minimumVersion, bool outOfDate)
        {
            // The fetched value is set before StartGame so the start-up version check reads it;
            // 3.0 must raise the out-of-date popup, while 2.318 and 1.5 leave no popup, making
            // ActivePopupName null.
            ParseConfig.SimulateFetchedValue("MinimumValidVersionAndroid", minimumVersion);
            StartGame();
            EngineHost.RunFor(2f);

            Assert.Equal(outOfDate ? "ClientOutOfDatePopup(Clone)" : null, ActivePopupName());
        }

        /// <summary>The shipped event with its window moved to around now, or to the week before.</summary>
        private static void SetEventWindow(bool running)
        {
            // Times are UTC: running spans from a day ago to a day ahead, so now falls inside;
            // otherwise it spans from eight days ago to a day ago, so the event ended yesterday.
            DateTime now = DateTime.UtcNow;
            Resources.Load<ActiveEvent>(MapLifeBuilder.EventPath).Set("m_eventStartTimeUTC", Date(now.AddDays(running ? -1 : -8)))
                .Set("m_eventEndTimeUTC", Date(now.AddDays(running ? 1 : -1)));
        }

        private static SerializableDateTime Date(DateTime date)
        {
            // Stores the time as text in yyyy-MM-dd HH:mm:ss form, so anything below whole seconds
            // is dropped.
            return new SerializableDateTime().Set("m_dateTime", date.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Fact]
        public void AnEventInItsWindowOpensItsAreaFromTheMap()
        {
            SetEventWindow(true);
            OpenMap();
            m_commands.Run("tap Area1Map/MapUI/EventButton/EnterEventButton");
            // Entering the event loads its own map; its first level node marks that it has
            // appeared.
            RunUntil(() => GameObject.Find("HalloweenMap/MapUI/MapContentHolder/0") != null, 5f);
            EngineHost.RunFor(2f);

            Assert.Equal("Halloween", SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet());
            Assert.Equal("1", Commands.Find("HalloweenMap/MapUI/MapContentHolder/0/Number").GetComponent<tk2dTextMesh>().text);
            Assert.True(GameObject.Find("HalloweenMap/MapUI/EventButton") == null, "the event area offers no way into itself");

            // The back button returns to Area1's map, awaited through its first level node.
            m_commands.Run("tap BackToMainWorld/BackHierarchy/BackButton");
            RunUntil(() => GameObject.Find("Area1Map/MapUI/MapContentHolder/0") != null, 5f);
        }

        [Fact]
        public void AnEventOutsideItsWindowStaysClosed()
        {
            SetEventWindow(false);
            OpenMap();

            // The button is reached with transform.Find under Area1Map because GameObject.Find
            // only returns active objects, and this one must be inactive.
            Assert.False(GameObject.Find("Area1Map").transform.Find("MapUI/EventButton/EnterEventButton").gameObject.activeSelf);
        }

        private static int TappableImps()
        {
            // Counts imp handlers whose Tappable child is active, the part that takes taps.
            return UnityEngine.Object.FindObjectsOfType<ImpTapHandler>().Count(h => h.transform.Find("Tappable").gameObject.activeSelf);
        }

        [Fact]
        public void EachTappableImpGivesItsRewardOnceAndTheNextComeAfterTheRegenTime()
        {
            StartGame();
            // A regen time five hours back makes imps due when the map opens; three are expected.
            SaveData.Instance.BoostModel.TappableImpRegenTime = DateTime.UtcNow.AddHours(-5);
            OpenMap(true);
            int beans = SaveData.Instance.StatusModel.SoftCurrency;
            Assert.Equal(3, TappableImps());

            for (int i = 0; i < 3; i++)
            {
                // The same path is tapped three times, with a second's run between taps, one imp
                // per tap.
                m_commands.Run("tap MapContentHolder/ImpTapHandler(Clone)/Tappable/TapButton#1");
                EngineHost.RunFor(1f);
            }

            Assert.Equal(0, TappableImps());
            // Three imps at 10 soft currency each: beans + 30.
            Assert.Equal(beans + 30, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.Equal(0, SaveData.Instance.BoostModel.TappableImps);
            // The regen time is reset to within the last minute, so the wait for the next imps
            // starts from this collection.
            Assert.True(SaveData.Instance.BoostModel.TappableImpRegenTime > DateTime.UtcNow.AddMinutes(-1), "the wait for the next imps starts now");
        }

        [Fact]
        public void GemPotionsBrewedOnTheWatchAreOfferedAndCollected()
        {
            // Three gems are simulated as received from the watch before start-up, so the brew
            // popup appears on its own.
            WatchKitUnityManager.SimulateValueFromWatch(WatchKitString.GEMS_RECEIVED.ToString(), "3");
            StartGame();
            RunUntil(() => ActivePopupName() == "ReceivedWatchBrewPopup(Clone)", 5f);
            int gems = SaveData.Instance.StatusModel.HardCurrency;

            Assert.Equal("Your watch brewed 3 gems for you!", Commands.Find("ReceivedWatchBrewPopup(Clone)/Body").GetComponent<tk2dTextMesh>().text);
            m_commands.Run("tap ReceivedWatchBrewPopup(Clone)/CollectButton");
            EngineHost.RunFor(1f);

            Assert.Equal(gems + 3, SaveData.Instance.StatusModel.HardCurrency);
            Assert.Null(ActivePopupName());
        }
    }
}
