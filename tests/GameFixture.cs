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
