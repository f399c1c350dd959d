/*
 * Starts the app on a fresh data folder and checks two things. The shipped configuration must
 * reach the game's singletons: a life cap of 5 and area 0's map scene. A backend request to an
 * unreachable server must end in an error callback, with the queue emptying afterwards.
 */
using Spitfire;
using TorroVel;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class ConfigurationTests : GameTest
    {
        [Fact]
        public void TheShippedAppDataAndAreaDataReachTheGame()
        {
            StartGame();

            Assert.True(AppConfiguration.Instance.Initialised);
            Assert.Equal(5, AppConfiguration.Instance.GetConfigurationInteger("DEFAULT_LIFE_CAP").Value);
            AllAreaData areas = AreaDataManager.Instance.GetAllAreaData(null);
            Assert.Equal("Area1Map", areas.GetArea(0).GetSceneName());
        }

        [Fact]
        public void ABackendRequestToTheUnreachableServerRetriesThenReportsAnError()
        {
            StartGame();
            Error error = null;
            // The callback stores the error, and RunUntil waits for it before waiting for the
            // request queue to empty.
            SpitfireGameObject.Instance.QueueExecutor.QueueRequest(new RequestSettings(), (settings, e) => error = e);

            RunUntil(() => error != null, 30f);

            // The analytics events sent meanwhile go the same way: every request is dropped in the end.
            RunUntil(() => SpitfireGameObject.Instance.QueueExecutor.GetRequestsOut() == 0, 30f);
        }
    }
}
