using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene builders: one per scene name that the code loads. Each creates the objects the scene held,
    /// with the project's own components, and sets their serialized fields.
    /// </summary>
    public static class Scenes
    {
        public const string Splash = "Splash";

        /// <summary>Registers every scene and builds the splash, as the device does when the app opens.</summary>
        public static void Start()
        {
            EngineHost.RegisterScene(Splash, BuildSplash);
            EngineHost.RegisterScene("Bootstrap", Bootstrap.Build);
            EngineHost.RegisterScene("AudioScene_Mobile", () => SceneKit.Add(null, "AudioScene_Mobile", typeof(WingroveAudio.WingroveRoot)));
            MapScenes.Register();
            Application.LoadLevel(Splash);
        }

        private static void BuildSplash()
        {
            tk2dCamera camera = SceneKit.Add<tk2dCamera>(null, "SplashCamera");
            GameObject root = SceneKit.Add(null, "Splash");
            LoadInToGame loader = SceneKit.Add<LoadInToGame>(root.transform, "LoadInToGame").Set("m_camera", camera);
            SceneKit.Add<LoadingProgress>(root.transform, "LoadingProgress").Set("m_gameLoader", loader);
            SceneKit.FillBlanks(root);
        }
    }
}
