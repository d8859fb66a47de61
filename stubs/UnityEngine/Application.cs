// Stand-in for the Unity engine (UnityEngine.Debug, Application, RuntimePlatform, Screen, Input, KeyCode): console logging, a desktop player, a 1920 x 1080 screen and input the host sets.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        /// <summary>
        /// Unity records severity as the log's type and leaves the text alone; here the "Error: "
        /// prefix is the only mark of an error.
        /// </summary>
        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
        }

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Only logs the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    // Keys come from Engine.SetKey; the host sets mousePosition and touchCount directly.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }

        public static bool GetKey(KeyCode key)
        {
            return Engine.keys.Contains(key);
        }
    }
}
