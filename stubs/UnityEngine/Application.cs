// Stand-in for the Unity engine: Application, Screen, Debug, QualitySettings and AsyncOperation.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public sealed class Application
    {
        static Application()
        {
            dataPath = Directory.GetCurrentDirectory();
            persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
            loadedLevelName = string.Empty;
        }

        // Set by the start and by the tests.
        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }

        /// <summary>
        /// Always Android in this stub, whatever the host, whereas Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static int targetFrameRate { get; set; }

        // The name last given to LoadLevelAsync.
        public static string loadedLevelName { get; private set; }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            // Only records the name and logs it: unlike Unity, no scene is loaded, and the
            // returned operation is already done.
            loadedLevelName = levelName;
            Debug.Log("LoadLevelAsync: " + levelName);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public sealed class Screen
    {
        static Screen()
        {
            width = 1280;
            height = 720;
        }

        public static int width { get; set; }
        public static int height { get; set; }
    }

    public sealed class QualitySettings
    {
        static int nLevel;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            nLevel = index;
        }
    }

    // Printed to the console.
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }
}
