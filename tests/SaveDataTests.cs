/*
 * Exercises SaveData persistence on top of GameTest. It covers local saves surviving RestartGame,
 * saves triggered by the pause and quit commands, server sync that waits on a log-in, the merge
 * rule UpdateModels applies to remote models, and the error result of a cloud call waiter.
 */
using System.Collections.Generic;
using System.IO;
using Parse;
using UnityEngine;
using Xunit;
using ZalviZo;

namespace Tests
{
    public class SaveDataTests : GameTest
    {
        [Fact]
        public void ProgressAndCurrencyOutliveARestart()
        {
            StartGame();
            SaveData.Instance.StatusModel.SoftCurrency = 4321;
            // The last argument, 2, is the star count that GetStarsForLevel must read back after
            // the restart.
            SaveData.Instance.ProgressModel.LevelCompleted(new LevelReference(null, 0), 900, 2);
            // LocalOnly writes to the device alone, and RestartGame reloads from it, so the
            // asserts read stored values rather than the ones still in memory.
            SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);

            RestartGame();

            Assert.Equal(4321, SaveData.Instance.StatusModel.SoftCurrency);
            Assert.Equal(2, SaveData.Instance.ProgressModel.GetStarsForLevel(new LevelReference(null, 0)));
        }

        [Fact]
        public void WhatChangedSinceTheLastSaveIsKeptWhenTheAppGoesToTheBackgroundOrQuits()
        {
            StartGame();
            // There is no SaveModels call here: the mute change must reach storage through the
            // pause command alone, and the currency change below through quit alone.
            MusicSFXMuteSettings.Instance.SetMuted(true, true);
            m_commands.Run("pause");
            RestartGame();
            Assert.True(SaveData.Instance.SettingsModel.MusicMuted);

            SaveData.Instance.StatusModel.SoftCurrency = 553;
            m_commands.Run("quit");
            RestartGame();
            Assert.Equal(553, SaveData.Instance.StatusModel.SoftCurrency);
        }

        [Fact]
        public void ANewPlayerStaysLoggedOutAndSavesOnlyOnTheDevice()
        {
            StartGame();
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            // A second of frames gives any queued sync time to run before checking that nothing
            // logged in and no file was cached under parse.
            EngineHost.RunFor(1f);

            Assert.False(ParseStateManager.Instance.IsAuthenticated);
            Assert.False(File.Exists(Path.Combine(PlayerPrefs.DataDirectory, "parse", "PlayerStatus.json")));
        }

        [Fact]
        public void ASyncUpThenDownRoundTripsTheModelsThroughTheServer()
        {
            StartGame();
            // What UserManager does once a Facebook log-in succeeds.
            SaveData.Instance.StartCoroutine(ParseStateManager.Instance.LogIn());
            // Waits up to ten seconds for the log-in and for SaveData to stop being busy, so the
            // save below starts from an idle state.
            RunUntil(() => ParseStateManager.Instance.IsLoggedInToParse && !SaveData.Instance.IsBusy, 10f);
            SaveData.Instance.StatusModel.HardCurrency = 77;
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
            RunUntil(() => !SaveData.Instance.IsBusy, 10f);

            // The local value is overwritten with 1 and then only synced down, so getting 77 back
            // shows that the server copy replaced the local one.
            SaveData.Instance.StatusModel.HardCurrency = 1;
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncDownOnly);
            RunUntil(() => !SaveData.Instance.IsBusy, 10f);

            Assert.Equal(77, SaveData.Instance.StatusModel.HardCurrency);
        }

        [Fact]
        public void RemoteModelsWinButLivesStayLocalAndUpgradesAreMerged()
        {
            StartGame();
            SaveData data = SaveData.Instance;
            data.StatusModel.Lives = 2;
            data.BoostModel.PermanentUpgradesPurchasedString = "[\"a\",\"b\"]";
            PlayerStatusModel remoteStatus = new PlayerStatusModel { SoftCurrency = 999, Lives = 5 };
            PlayerBoostModel remoteBoosts = new PlayerBoostModel { PermanentUpgradesPurchasedString = "[\"b\",\"c\"]" };
            Dictionary<string, object> remote = new Dictionary<string, object>
            {
                { "status", remoteStatus }, { "progress", new PlayerProgressModel() }, { "boosts", remoteBoosts }
            };

            // With true, remote values win except Lives, which keeps the local 2 rather than 5.
            // Upgrades become the union: a,b plus b,c gives a,b,c, with b once.
            data.UpdateModels(remote, true);

            Assert.Equal(999, data.StatusModel.SoftCurrency);
            Assert.Equal(2, data.StatusModel.Lives);
            Assert.Equal("[\"a\",\"b\",\"c\"]", data.BoostModel.PermanentUpgradesPurchasedString);
        }

        [Fact]
        public void ACloudCallRetriesThenReportsTheError()
        {
            StartGame();
            ParseCloudCallWaiter<string> waiter = new ParseCloudCallWaiter<string>("anyFunction");
            // Only the outcome is asserted: within five seconds the waiter must end in error with
            // a null result.
            RunUntil(() => waiter.IsDone(), 5f);

            Assert.True(waiter.IsError());
            Assert.Null(waiter.GetResult());
        }
    }
}
