// Stand-in for the Unity engine: the simulated clock, the application (platform, scene loading, URLs, quit) and the log.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_time;
        private static float s_unscaled;
        private static float s_delta;
        private static float s_unscaledDelta;

        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return s_time; }
        }

        public static float deltaTime
        {
            get { return s_delta; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_unscaledDelta; }
        }

        public static float realtimeSinceStartup
        {
            get { return s_unscaled; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            s_unscaledDelta = step;
            s_unscaled += step;
            s_delta = step * timeScale;
            s_time += s_delta;
        }

        internal static void Reset()
        {
            s_time = s_unscaled = s_delta = s_unscaledDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        WebGLPlayer
    }

    public static class Application
    {
        /// <summary>URLs opened by the game, in order (a device would hand them to its browser or mail app).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Hears every message logged through Debug, with its stack trace (an exception's own, else empty).</summary>
        public static event LogCallback logMessageReceived;

        private static bool s_reportingLog;

        internal static void ReportLog(string condition, string stackTrace, LogType type)
        {
            // A listener that logs is not told about its own messages, which would never end.
            if (s_reportingLog)
            {
                return;
            }
            s_reportingLog = true;
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            finally
            {
                s_reportingLog = false;
            }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            // Always false here, unlike Unity, where it is true inside the editor.
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // The first word of the UI culture's English name picks the language, so "Chinese
                // (Simplified)" gives Chinese; a first word that names no member, such as
                // "Invariant" from the invariant culture, gives English here, where Unity gives
                // Unknown when it cannot tell the language.
                string english = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(english, out SystemLanguage language) ? language : SystemLanguage.English;
            }
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadScene(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineHost.LoadScene(name, true);
        }

        public static bool CanStreamedLevelBeLoaded(string name)
        {
            return EngineHost.HasScene(name);
        }

        public static void OpenURL(string url)
        {
            // The URL is only recorded and logged, unlike Unity, which hands it to the device's
            // browser or other handler.
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Nothing closes: listeners hear OnApplicationQuit and the host sees the flag, whereas
            // Unity ends the player process.
            EngineHost.Broadcast("OnApplicationQuit", null);
            EngineHost.QuitRequested = true;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the Player points it at standard error.</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Error;

        public static bool isDebugBuild
        {
            // Always false here, unlike Unity, where it is true in the editor and in development
            // builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        private static void Write(LogType type, object message)
        {
            Output.WriteLine("[" + type + "] " + message);
            Exception exception = message as Exception;
            string condition = exception != null ? exception.GetType().Name + ": " + exception.Message : message?.ToString() ?? "Null";
            Application.ReportLog(condition, exception?.StackTrace ?? "", type);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
