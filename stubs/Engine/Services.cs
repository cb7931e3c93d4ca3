// Stand-in for Unity's static services: Random (seedable), Time (frames of 1/60 s, timeScale,
// fixed steps), Debug (to the console), Application, SystemInfo, Screen, ScreenCapture (a blank PNG
// of the screen's size) and Input (keys the host presses for one frame).
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }

    public static class Time
    {
        /// <summary>Scaled frame time; inside FixedUpdate it is the fixed step, as in Unity.</summary>
        public static float deltaTime { get { return Engine.InFixedStep ? Engine.fixedDeltaTime : Engine.FrameTime * Engine.timeScale; } }
        public static float time { get { return Engine.InFixedStep ? Engine.fixedTime : Engine.time; } }
        public static float unscaledTime { get { return Engine.unscaledTime; } }

        public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = value; } }

        /// <summary>The unscaled time one fixed step stands for.</summary>
        public static float fixedUnscaledDeltaTime { get { return Engine.timeScale > 0f ? Engine.fixedDeltaTime / Engine.timeScale : Engine.fixedDeltaTime; } }

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set
            {
                if (value < 0f || value > 100f)
                    throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100.");
                Engine.timeScale = value;
            }
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Engine.DevelopmentBuild; } }

        public static void Log(object message) { Engine.Out.WriteLine(message); }
        public static void LogWarning(object message) { Engine.Out.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Engine.Out.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string identifier { get { return Engine.Identifier; } }
        /// <summary>
        /// Always a local network here; Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Saves PlayerPrefs and ends the host, as quitting the player does.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public enum OperatingSystemFamily
    {
        Other,
        MacOSX,
        Windows,
        Linux,
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed text built on the host's platform, and a fixed model below; Unity reports the
        /// device's own system and model.
        /// </summary>
        public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion.Platform + ")"; } }
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Other; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceModel { get { return "Stand-in device"; } }
    }

    public static class Screen
    {
        public static int width { get { return Engine.ScreenWidth; } }
        public static int height { get { return Engine.ScreenHeight; } }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size; a relative path is under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Png.Blank(Screen.width, Screen.height));
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }
}
