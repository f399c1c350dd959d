/*
 * Plays the social and cloud-save flows from the map screen. Every test opens the map through
 * OpenMap, and most then log in through LogInAsAConnectedPlayer, which waits until the Parse
 * log-in, the remote data and its busy flag have settled. The tests then tap through the UI as a
 * player would. They check the log-in state, the team and avatar flow, the choice between device
 * and server saves, and deleting progress, often restarting the game on the same data to see what
 * was kept.
 */
using System;
using System.IO;
using Facebook.Unity;
using Parse;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class FacebookTests : GameTest
    {
        private const string Settings = "SettingsPopup(Clone)/Facebook/";



        /// <summary>
        /// Starts the app, taps the start button and waits up to 10 simulated seconds for the map's
        /// Facebook connect button, which marks the map as ready.
        /// </summary>
        private void OpenMap()
        {
            StartGame();
            EngineHost.RunFor(5f);
            Tap("StartScreen/m_startButton");
            RunUntil(() => GameObject.Find("MapScreen/Facebook/ConnectHierarchy/ConnectButton") != null, 10f);
        }


        /// <summary>The log-in that follows a Facebook log-in, as a player who connected before (the sync then names them).</summary>
        private static void LogInAsAConnectedPlayer()
        {
            // The Facebook id and name go on the status model before LogIn runs, so the log-in and
            // the sync after it carry them. The settings test expects the name set here.
            SaveData.Instance.StatusModel.FacebookId = "1001";
            SaveData.Instance.StatusModel.PlayerName = "Ann Lee";
            ParseStateManager.Instance.StartCoroutine(ParseStateManager.Instance.LogIn());
            // Waits for more than the log-in: the remote model must be loaded and RemoteData no
            // longer busy, so later taps see synced data.
            RunUntil(() => ParseStateManager.Instance.IsLoggedInToParse && RemoteData.Instance.Model != null && !RemoteData.Instance.IsBusy, 10f);
        }

        [Fact]
        public void ACancelledLogInLeavesThePlayerLoggedOutWithTheConnectButtonsStillOffered()
        {
            OpenMap();
            Tap("MapScreen/Facebook/ConnectHierarchy/ConnectButton");
            Assert.Equal("ConnectToFacebookPopup(Clone)", ActivePopupName());

            // In this test, tapping connect in the popup ends in a cancelled log-in. Afterwards no
            // popup is open, and nothing reports a log-in, a busy state or a past connection.
            Tap("ConnectToFacebookPopup(Clone)/ConnectButton", 2f);

            Assert.Null(ActivePopupName());
            Assert.False(FB.IsLoggedIn);
            Assert.False(UserManager.Instance.IsBusy);
            Assert.False(ParseStateManager.Instance.IsAuthenticated);
            Assert.False(SaveData.Instance.SettingsModel.HasConnectedToFacebook);
            Assert.NotNull(GameObject.Find("MapScreen/Facebook/ConnectHierarchy/ConnectButton"));
            // The input that the log-in locked is back: the settings open, and offer the log-in again.
            Tap("MapScreen/Settings/SettingsButton");
            Assert.NotNull(GameObject.Find(Settings + "LoggedOut/ConnectButton"));
            Assert.Null(GameObject.Find(Settings + "LoggedIn"));
        }

        [Fact]
        public void AConnectedPlayerSeesTheirNameInTheSettingsAndLoggingOutEndsTheSession()
        {
            OpenMap();
            LogInAsAConnectedPlayer();
            Tap("MapScreen/Settings/SettingsButton");
            // The name set in LogInAsAConnectedPlayer shows in the settings' logged-in part.
            // Logging out swaps that part for the connect button.
            Assert.Equal("Ann Lee", Commands.Find(Settings + "LoggedIn/Name").GetComponent<tk2dTextMesh>().text);

            Tap(Settings + "LoggedIn/LogOutButton", 2f);

            Assert.False(ParseStateManager.Instance.IsAuthenticated);
            Assert.NotNull(GameObject.Find(Settings + "LoggedOut/ConnectButton"));
            Assert.Null(GameObject.Find(Settings + "LoggedIn"));
        }

        [Fact]
        public void TheChosenAvatarGoesToTheServerWhoseErrorLeavesThePlayerWithoutATeam()
        {
            OpenMap();
            // Multiplayer features are unlocked, and the user's multiplayerBeta flag is set after
            // log-in, before the teams button is tapped.
            SaveData.Instance.SettingsModel.UnlockAllMultiplayerFeatures = true;
            LogInAsAConnectedPlayer();
            ParseUser.CurrentUser["multiplayerBeta"] = true;
            Tap("MapScreen/Teams/TeamsButton");
            Tap("SelectTeamPopup(Clone)/Choices/CreateTeam/CreateButton");
            Assert.Equal("AvatarSelectionController(Clone)", ActivePopupName());

            // There is one more avatar option than there are remote avatar textures.
            Assert.Equal(RemoteData.Instance.AvatarTextures.Length + 1, GameObject.Find("AvatarSelectionController(Clone)/Avatars").transform.childCount);
            // Console.Error is swapped for a StringWriter around the avatar taps, so the server
            // calls logged there can be searched, then it is put back.
            TextWriter log = Console.Error;
            StringWriter serverCalls = new StringWriter();
            Console.SetError(serverCalls);
            Tap("AvatarSelectionController(Clone)/Avatars/AvatarOption(Clone)#3");
            Tap("AvatarSelectionController(Clone)/AcceptButton", 3f);
            Console.SetError(log);

            // The profile update is sent but no team is created. The flow ends with no popup open
            // and the player in no team.
            Assert.Contains("Cloud function updateProfile", serverCalls.ToString());
            Assert.DoesNotContain("Cloud function createTeam", serverCalls.ToString());
            Assert.Null(ActivePopupName());
            Assert.False(TeamManager.Instance.IsBusy);
            Assert.False(TeamManager.Instance.IsMemberOfTeam);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WhenNeitherSaveIsBetterThePlayerChoosesWhichToKeep(bool chooseRemote)
        {
            OpenMap();
            LogInAsAConnectedPlayer();
            PlayerStatusModel status = SaveData.Instance.StatusModel;
            // The first save, 500 beans and 10 gems, is pushed up and awaited, so the server holds
            // it when the device values change below.
            status.SoftCurrency = 500;
            status.HardCurrency = 10;
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            RunUntil(() => !SaveData.Instance.IsBusy, 10f);
            // More beans but fewer gems on the device than on the server.
            status.SoftCurrency = 800;
            status.HardCurrency = 4;
            // Lives change too; the checks below find 2 whichever save is kept.
            status.Lives = 2;

            // What UserManager asks for after a Facebook log-in.
            SaveData.Instance.SaveModels(SaveData.SaveType.TwoWaySyncWithServer);
            // The choice popup shows each save's values, 800 beans on the device button and 10
            // gems on the cloud one. It has no accept button until a side is tapped.
            RunUntil(() => ActivePopupName() == "SaveDataChoiceControl(Clone)", 10f);
            EngineHost.RunFor(0.5f);
            Assert.Equal("800", Commands.Find("SaveDataChoiceControl(Clone)/DeviceButton/Beans").GetComponent<tk2dTextMesh>().text);
            Assert.Equal("10", Commands.Find("SaveDataChoiceControl(Clone)/CloudButton/Gems").GetComponent<tk2dTextMesh>().text);
            Assert.Null(GameObject.Find("SaveDataChoiceControl(Clone)/AcceptButton"));

            // Tapping a side and then accept keeps that side's beans and gems: 500 and 10 for
            // cloud, 800 and 4 for device.
            Tap("SaveDataChoiceControl(Clone)/" + (chooseRemote ? "CloudButton" : "DeviceButton"));
            Tap("SaveDataChoiceControl(Clone)/AcceptButton");
            RunUntil(() => !SaveData.Instance.IsBusy, 10f);

            Assert.Null(ActivePopupName());
            Assert.Equal(chooseRemote ? 500 : 800, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.Equal(chooseRemote ? 10 : 4, SaveData.Instance.StatusModel.HardCurrency);
            Assert.Equal(2, SaveData.Instance.StatusModel.Lives);
            // The kept models are the ones on the device and on the server now: a second sync finds nothing to choose.
            RestartGame();
            Assert.Equal(chooseRemote ? 10 : 4, SaveData.Instance.StatusModel.HardCurrency);
            RunUntil(() => ParseStateManager.Instance.IsLoggedInToParse && !SaveData.Instance.IsBusy, 10f);
            // The soft currency is changed on the device, then a down-only sync brings back the
            // kept value from the server.
            SaveData.Instance.StatusModel.SoftCurrency = 1;
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncDownOnly);
            RunUntil(() => !SaveData.Instance.IsBusy, 10f);
            Assert.Equal(chooseRemote ? 500 : 800, SaveData.Instance.StatusModel.SoftCurrency);
        }

        [Fact]
        public void DeletingProgressFromTheSettingsStartsThePlayerAfresh()
        {
            OpenMap();
            // 4321 beans and a completed level 0 are saved locally, so the delete has something to
            // remove.
            SaveData.Instance.StatusModel.SoftCurrency = 4321;
            SaveData.Instance.ProgressModel.LevelCompleted(new LevelReference(null, 0), 900, 2);
            SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
            Tap("MapScreen/Settings/SettingsButton");

            Tap("SettingsPopup(Clone)/DeleteProgress/DeleteProgressButton");
            // In the confirm message, the button in the cancel slot is labelled Delete, and
            // tapping it performs the deletion.
            Assert.Equal("Delete", Commands.Find("MessagePopup(Clone)/TwoButtons/CancelButton/Label").GetComponent<tk2dTextMesh>().text);
            Tap("MessagePopup(Clone)/TwoButtons/CancelButton");

            // Beans are back to 500 and level 0 is not complete, and the beans are still 500 after
            // a restart, so the deletion reached the saved data.
            Assert.Equal(500, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.False(SaveData.Instance.ProgressModel.GetIsLevelComplete(new LevelReference(null, 0)));
            RestartGame();
            Assert.Equal(500, SaveData.Instance.StatusModel.SoftCurrency);
        }
    }
}
