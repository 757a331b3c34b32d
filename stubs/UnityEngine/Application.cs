// Stand-in for the Unity engine: Application (platform, data paths, level loads) and Time.
// The platform and the data paths are settings: UNITY_PLATFORM, UNITY_DATA_PATH and
// UNITY_PERSISTENT_DATA_PATH in the environment, or set by the start and the tests. A level
// load prints the level's name on standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        static string s_pendingLevel;
        static AsyncOperation s_pendingOperation;

        public static RuntimePlatform platform = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.WindowsEditor;

        public static string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Data");

        public static string persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>On Android a URL (file://) that WWW reads, as it is a URL there; a folder elsewhere.</summary>
        public static string streamingAssetsPath
        {
            get { return (platform == RuntimePlatform.Android ? "file://" : "") + dataPath + "/StreamingAssets"; }
        }

        public static string loadedLevelName { get; private set; } = "";

        public static bool isQuitting { get; private set; }

        public static void LoadLevel(string name)
        {
            s_pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            s_pendingLevel = name;
            return s_pendingOperation = new AsyncOperation();
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineLoop.RaiseLevelLoading(name);
        }

        public static void Quit()
        {
            isQuitting = true;
        }

        internal static void LoadPendingLevel()
        {
            string name = s_pendingLevel;
            if (name == null)
            {
                return;
            }
            s_pendingLevel = null;
            loadedLevelName = name;
            Console.WriteLine(name);
            EngineLoop.ClearLevel(name);
            if (s_pendingOperation != null)
            {
                s_pendingOperation.m_done = true;
                s_pendingOperation = null;
            }
        }

        internal static void Reset()
        {
            s_pendingLevel = null;
            s_pendingOperation = null;
            loadedLevelName = "";
            isQuitting = false;
        }
    }

    public static class Time
    {
        /// <summary>The length of a frame in game seconds: the engine runs a fixed step.</summary>
        public const float FrameLength = 1f / 30f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            deltaTime = FrameLength;
            time += deltaTime;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }
}
