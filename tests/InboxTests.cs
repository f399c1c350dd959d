/*
 * Drives the game through its start screen and map to check inbox messages and the team features,
 * reading results from the save data, the message and team managers and the scene's objects. Each
 * test starts the game, then OpenMap or OpenInbox reaches the screen under test; LogIn, where
 * called, runs only after the map is open. Taps and lookups address objects by their scene paths,
 * so renaming a popup, prefab or child object breaks the matching path. Currency and message
 * counts are read just before an action, and each check compares against that reading rather than
 * a fixed total.
 */
using System.Collections.Generic;
using System.IO;
using Parse;
using Player;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class InboxTests : GameTest
    {
        /// <summary>
        /// Path prefix of the inbox popup's message list; a message's path is appended to it, as in
        /// Inbox + "FollowUsMessage(Clone)".
        /// </summary>
        private const string Inbox = "InboxPopup(Clone)/Messages/";



        private void OpenMap()
        {
            // Lets the start screen load before its button is tapped; the map loads after the tap,
            // so its inbox button is awaited for up to 10 seconds.
            EngineHost.RunFor(5f);
            Tap("StartScreen/m_startButton");
            RunUntil(() => GameObject.Find("MapScreen/Inbox/InboxButton") != null, 10f);
        }

        private void OpenInbox()
        {
            OpenMap();
            Tap("MapScreen/Inbox/InboxButton");
        }


        /// <summary>Logs the player in to Parse, as the log-in after a Facebook log-in does, with teams unlocked.</summary>
        private static void LogIn(bool inTeamplayBeta)
        {
            SaveData.Instance.SettingsModel.UnlockAllMultiplayerFeatures = true;
            ParseStateManager.Instance.StartCoroutine(ParseStateManager.Instance.LogIn());
            // The log-in coroutine is only started here; the wait ends once the player is logged
            // in and the remote model has loaded and is idle, so later calls see a settled state.
            RunUntil(() => ParseStateManager.Instance.IsLoggedInToParse && RemoteData.Instance.Model != null && !RemoteData.Instance.IsBusy, 10f);
            // Written after the wait, once a current user exists; the two team tests pass false
            // and true to pick which branch the teams button takes.
            ParseUser.CurrentUser["multiplayerBeta"] = inTeamplayBeta;
        }

        [Fact]
        public void AServerCreditShowsInTheInboxPaysOnceAndStaysDismissedAfterARestart()
        {
            // A hard-currency gift of 25 is saved before the game starts, so the inbox can list it
            // when first opened; the save task is not awaited.
            ParseMessage gift = new ParseMessage();
            gift["MessageData"] = new Dictionary<string, object>
            {
                { "MessageType", "MESSAGE_GIVE_HARD_CURRENCY" }, { "MessageValue", 25 }, { "MessageText", "inbox_server_gift" }
            };
            gift.SaveAsync();
            StartGame();
            OpenInbox();
            // Read after the inbox opens, so the check below counts only what the accept tap pays.
            int gems = SaveData.Instance.StatusModel.HardCurrency;

            // Exactly one server-credit message is listed, so the one tapped below is the gift
            // saved above.
            Assert.Single(Commands.Find("InboxPopup(Clone)/Messages").GetComponentsInChildren<ServerCreditorMessageHelper>());
            Assert.Equal("Collect 25 Gems", Commands.Find(Inbox + "ServerCreditMessage(Clone)/AcceptButton/Label").GetComponent<tk2dTextMesh>().text);
            Tap(Inbox + "ServerCreditMessage(Clone)/AcceptButton", 2f);

            // The accept tap pays exactly 25 gems and closes the inbox, leaving no popup active.
            Assert.Equal(gems + 25, SaveData.Instance.StatusModel.HardCurrency);
            Assert.Null(ActivePopupName());

            // After a restart the accepted credit must not come back, the follow-us message still
            // shows, and the gem total still reflects a single payout.
            RestartGame();
            OpenInbox();

            Assert.Null(GameObject.Find(Inbox + "ServerCreditMessage(Clone)"));
            Assert.NotNull(GameObject.Find(Inbox + "FollowUsMessage(Clone)"));
            Assert.Equal(gems + 25, SaveData.Instance.StatusModel.HardCurrency);
        }

        [Fact]
        public void FollowUsLeavesTheInboxOnceTheLinkIsOpened()
        {
            StartGame();
            OpenInbox();
            // Pending count before the tap; accepting follow-us must remove exactly one message
            // while the inbox stays the active popup.
            int pending = MessageManager.Instance.NumberOfMessagesPending();

            Tap(Inbox + "FollowUsMessage(Clone)/AcceptButton", 2f);

            Assert.Null(GameObject.Find(Inbox + "FollowUsMessage(Clone)"));
            Assert.Equal(pending - 1, MessageManager.Instance.NumberOfMessagesPending());
            Assert.True(SaveData.Instance.SettingsModel.HasVisitedTwitter);
            Assert.Equal("InboxPopup(Clone)", ActivePopupName());
        }

        [Fact]
        public void ALoggedInPlayerOutsideTheTeamplayBetaIsToldTeamsAreUnavailable()
        {
            StartGame();
            OpenMap();
            LogIn(false);

            Tap("MapScreen/Teams/TeamsButton");

            Assert.Equal("MessagePopup(Clone)", ActivePopupName());
            Assert.Equal("Teams Unavailable", Commands.Find("MessagePopup(Clone)/Title").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void TeamCallsThatReachNoServerLeaveThePlayerWithoutATeamAndTheirMovesBanked()
        {
            StartGame();
            OpenMap();
            LogIn(true);

            // With no server answering, refresh and then leave each end idle, and the player is in
            // no team.
            TeamManager.Instance.StartCoroutine(TeamManager.Instance.RefreshTeam());
            EngineHost.RunFor(1f);
            Assert.False(TeamManager.Instance.IsBusy);
            Assert.False(TeamManager.Instance.IsMemberOfTeam);

            Tap("MapScreen/Teams/TeamsButton");
            Assert.Equal("SelectTeamPopup(Clone)", ActivePopupName());
            Assert.NotNull(GameObject.Find("SelectTeamPopup(Clone)/Choices/CreateTeam/CreateButton"));
            // No offline notice shows, so the create-team choice is offered even without a server.
            Assert.Null(GameObject.Find("SelectTeamPopup(Clone)/Offline"));

            TeamManager.Instance.StartCoroutine(TeamManager.Instance.LeaveTeam());
            EngineHost.RunFor(1f);
            Assert.False(TeamManager.Instance.IsBusy);

            SaveData.Instance.StatusModel.BankedMoves = 2;
            // Null until the callback runs, so Assert.False(reconciled) fails both when the
            // callback is never called and when it reports true.
            bool? reconciled = null;
            FindTeamMoveHandler.Instance.ReconcileMoves(success => reconciled = success);
            EngineHost.RunFor(1f);
            Assert.False(reconciled);
            // Two moves are banked before reconciling; a failed reconcile must keep both of them.
            Assert.Equal(2, FindTeamMoveHandler.Instance.GetNumberOfMovesBanked());
        }
    }
}
