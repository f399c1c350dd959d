using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts each test on a fresh engine and an empty data folder, as a first start of the app.</summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string m_dataDir;

        protected GameTest()
        {
            m_dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", m_dataDir);
            EngineHost.Reset();
            PlayerPrefs.Reload();
        }

        /// <summary>The player's commands, as the Player takes them; their output is not kept.</summary>
        protected readonly Player.Commands m_commands = new Player.Commands(TextWriter.Null);

        /// <summary>Taps the button at the path, then lets the game run.</summary>
        protected void Tap(string path, float waitSeconds = 1f)
        {
            m_commands.Run("tap " + path);
            EngineHost.RunFor(waitSeconds);
        }

        /// <summary>The name of the popup showing, or null.</summary>
        protected static string ActivePopupName()
        {
            ZalviZo.UIPopUp popup = ZalviZo.UIPopupManager.Instance.ActivePopup;
            return popup == null ? null : popup.name;
        }

        /// <summary>Starts the app as the device does and runs it until the start screen offers its button.</summary>
        protected static void StartGame()
        {
            Player.Scenes.Start();
            RunUntil(() => SaveData.Instance != null && SaveData.Instance.Initialised && GameObject.Find("StartScreen/m_startButton") != null, 30f);
        }

        /// <summary>A player who has completed the levels before the given one starts the game again.</summary>
        protected static void StartAtProgress(int currentLevel)
        {
            Player.Scenes.Start();
            EngineHost.RunFor(5f);
            for (int i = 0; i < currentLevel; i++)
            {
                SaveData.Instance.ProgressModel.LevelCompleted(new LevelReference(null, i), 100, 1);
            }
            SaveData.Instance.StatusModel.CurrentLevel = currentLevel;
            SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
            EngineHost.Reset();
            PlayerPrefs.Reload();
            Player.Scenes.Start();
            EngineHost.RunFor(5f);
        }

        /// <summary>Closes the app and starts it again on the same data, as a player's second start.</summary>
        protected static void RestartGame()
        {
            EngineHost.Reset();
            PlayerPrefs.Reload();
            StartGame();
        }

        /// <summary>Runs frames until the condition holds; fails the test after the given simulated seconds.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                Assert.True(Time.time < end, "timed out after " + seconds + " simulated seconds");
                EngineHost.Frame();
            }
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Directory.Exists(m_dataDir))
            {
                Directory.Delete(m_dataDir, true);
            }
        }
    }
}
