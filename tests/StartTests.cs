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
    }
}
