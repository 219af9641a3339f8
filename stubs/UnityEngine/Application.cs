// Stand-in for Unity's Application, Screen, SystemInfo (and UnityEngine.Device's copies). The platform comes from one
// setting, the environment variable ADVENT_DEVICE ("Handheld", the default, or "Desktop"); the data folders from ADVENT_DATA_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    internal static class Platform
    {
        internal static bool Desktop => string.Equals(Environment.GetEnvironmentVariable("ADVENT_DEVICE"), "Desktop", StringComparison.OrdinalIgnoreCase);
        internal static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ADVENT_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".advent");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isMobilePlatform => !Platform.Desktop;
        public static string version = "1.0.0";
        public static string productName => "Advent";
        public static string identifier => "com.advent.calendar";
        public static string absoluteURL => "";
        /// <summary>
        /// Fixed at local network, unlike Unity, which reports the device's current connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform => Platform.Desktop ? RuntimePlatform.LinuxPlayer : RuntimePlatform.Android;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => Platform.DataDir;
        public static string temporaryCachePath { get { var p = Path.Combine(Platform.DataDir, "cache"); Directory.CreateDirectory(p); return p; } }

        public static event Action<string> deepLinkActivated;
        public static event Action quitting;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        /// <summary>Stand-in only: the operating system hands the app a deep link.</summary>
        public static void ActivateDeepLink(string url) => deepLinkActivated?.Invoke(url);

        /// <summary>
        /// Opens nothing, unlike Unity, which hands the URL to the system; here the URL is only
        /// recorded in StandIn.OpenedUrls and logged.
        /// </summary>
        public static void OpenURL(string url) { StandIn.OpenedUrls.Add(url); Debug.Log("[Player] OpenURL " + url); }
        public static void Quit() => Quit(0);
        /// <summary>
        /// Does not end the process and ignores exitCode, unlike Unity's player, which exits. On
        /// the first call only, it raises quitting, broadcasts OnApplicationQuit and saves
        /// PlayerPrefs.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (StandIn.QuitRequested) return;
            StandIn.QuitRequested = true;
            Debug.Log("[Player] Application.Quit");
            quitting?.Invoke();
            StandIn.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    [Serializable]
    public struct Resolution : IEquatable<Resolution>
    {
        public int width, height;
        public RefreshRate refreshRateRatio;
        public int refreshRate { get => (int)refreshRateRatio.value; set => refreshRateRatio = new RefreshRate { numerator = (uint)value, denominator = 1 }; }
        public bool Equals(Resolution o) => width == o.width && height == o.height && refreshRateRatio.value == o.refreshRateRatio.value;
        public override bool Equals(object o) => o is Resolution r && Equals(r);
        public override int GetHashCode() => width * 7919 + height;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
    [Serializable]
    public struct RefreshRate
    {
        public uint numerator, denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public static class Screen
    {
        static readonly (int w, int h)[] desktopModes = { (800, 600), (1024, 768), (1280, 720), (1366, 768), (1600, 900), (1920, 1080), (2560, 1440) };
        static int w, h;
        static bool full, initialised;
        static void Init()
        {
            if (initialised) return;
            initialised = true;
            if (Platform.Desktop) { w = 1920; h = 1080; full = false; } else { w = 1080; h = 2340; full = true; }
        }
        internal static void ResetScreen() => initialised = false;
        public static int width { get { Init(); return w; } }
        public static int height { get { Init(); return h; } }
        public static float dpi => Platform.Desktop ? 96f : 440f;
        public static bool fullScreen { get { Init(); return full; } set { Init(); full = value; } }
        /// <summary>
        /// A plain field here: setting it rotates nothing, unlike Unity, where assigning an
        /// orientation turns the screen.
        /// </summary>
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        /// <summary>
        /// The whole screen, unlike Unity, which leaves out notches and rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => Platform.Desktop
            ? desktopModes.Select(m => new Resolution { width = m.w, height = m.h, refreshRate = 60 }).ToArray()
            : new[] { currentResolution };
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        /// <summary>
        /// Takes effect at once, so Screen.width and height read the new size straight away, unlike
        /// Unity, which switches when the frame ends; the refresh rate is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Init();
            w = width; h = height; full = fullscreen;
            Debug.Log($"[Player] Screen.SetResolution {width}x{height} fullScreen={fullscreen}");
        }
        public static void SetResolution(int width, int height, FullScreenMode mode) => SetResolution(width, height, mode != FullScreenMode.Windowed, 0);
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => Platform.Desktop ? DeviceType.Desktop : DeviceType.Handheld;
        public static string deviceModel => Platform.Desktop ? "PC" : "Phone";
        public static string operatingSystem => Platform.Desktop ? "Linux" : "Android OS";
        public static OperatingSystemFamily operatingSystemFamily => Platform.Desktop ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
    }
}

namespace UnityEngine.Device
{
    public static class SystemInfo
    {
        public static UnityEngine.DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
        public static string deviceModel => UnityEngine.SystemInfo.deviceModel;
        public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
    }
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
        public static float dpi => UnityEngine.Screen.dpi;
    }
    public static class Application
    {
        public static UnityEngine.RuntimePlatform platform => UnityEngine.Application.platform;
        public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
    }
}
