/*
 * Checks the game's first moments: the splash scene loads Bootstrap next, and the start screen's
 * quit button asks for confirmation before a quit is requested.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void SplashAsksForTheBootstrapScene()
        {
            Scenes.Start();
            EngineHost.RunFor(0.5f);

            Assert.Equal(new[] { Scenes.Splash, "Bootstrap" }, EngineHost.LoadedScenes.Take(2));
        }

        [Fact]
        public void QuitOnTheStartScreenAsksAtOnceAndConfirmingQuits()
        {
            StartGame();
            EngineHost.RunFor(1f);

            // The title is asserted right after the tap, with no frames run, so the popup must
            // appear at once.
            m_commands.Run("tap StartScreen/QuitButton");
            Assert.Equal("Leaving so soon?", Commands.Find("MessagePopup(Clone)/Title").GetComponent<tk2dTextMesh>().text);
            m_commands.Run("tap MessagePopup(Clone)/TwoButtons/ConfirmButton");
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
