// Stand-in for UnityEngine's device side: Screen, Input (state that a test or the start sets through
// EngineHost.SetTouches/SetKey/SetMouse/SetAcceleration), SystemInfo, Handheld, Microphone (a recording clip whose
// position advances with time, silent unless ACRCLOUD_HEARS names content playing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _keysBefore = new HashSet<KeyCode>();
        internal static readonly bool[] _mouse = new bool[3];
        internal static readonly bool[] _mouseBefore = new bool[3];

        public static int touchCount => _touches.Length;
        public static Touch[] touches => (Touch[])_touches.Clone();
        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; } = new Vector3(0f, -1f, 0f);

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return _touches[index];
        }

        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key) && !_keysBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_keys.Contains(key) && _keysBefore.Contains(key);
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && _mouse[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && _mouse[button] && !_mouseBefore[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !_mouse[button] && _mouseBefore[button];

        internal static void EndFrame()
        {
            _keysBefore.Clear();
            _keysBefore.UnionWith(_keys);
            Array.Copy(_mouse, _mouseBefore, 3);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290,
        F10 = 291, F11 = 292, F12 = 293, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class SystemInfo
    {
        static string _deviceId;

        public static string deviceModel { get; set; } = "SeldeTra Stand-in Device";
        public static string operatingSystem => Environment.OSVersion.VersionString;

        // A stable id for this machine and data folder, kept beside PlayerPrefs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId == null)
                {
                    string path = System.IO.Path.Combine(Application.persistentDataPath, "device-id.txt");
                    try
                    {
                        if (System.IO.File.Exists(path))
                        {
                            _deviceId = System.IO.File.ReadAllText(path).Trim();
                        }
                        if (string.IsNullOrEmpty(_deviceId))
                        {
                            _deviceId = Guid.NewGuid().ToString("N");
                            System.IO.File.WriteAllText(path, _deviceId);
                        }
                    }
                    catch (Exception)
                    {
                        _deviceId = _deviceId ?? Guid.NewGuid().ToString("N");
                    }
                }
                return _deviceId;
            }
        }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor)
        {
            return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }

    }

    public static class Microphone
    {
        sealed class Recording
        {
            public AudioClip Clip;
            public float Start;
            public bool Loop;
        }

        static readonly Dictionary<string, Recording> _recordings = new Dictionary<string, Recording>();
        const string DefaultDevice = "Built-in Microphone";

        public static string[] devices => new[] { DefaultDevice };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec * frequency), 1, frequency, false);
            // Silent, unless ACRCLOUD_HEARS names content playing near the device: then it records a tone.
            if (!string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("ACRCLOUD_HEARS")))
            {
                clip.Fill(i => 0.1f * (float)Math.Sin(i * 0.05));
            }
            _recordings[deviceName ?? DefaultDevice] = new Recording { Clip = clip, Start = Time.realtimeSinceStartup, Loop = loop };
            return clip;
        }

        public static void End(string deviceName)
        {
            _recordings.Remove(deviceName ?? DefaultDevice);
        }

        static int Elapsed(Recording r)
        {
            return (int)((Time.realtimeSinceStartup - r.Start) * r.Clip.frequency);
        }

        public static int GetPosition(string deviceName)
        {
            if (!_recordings.TryGetValue(deviceName ?? DefaultDevice, out Recording r))
            {
                return 0;
            }
            int e = Elapsed(r);
            return r.Loop ? e % r.Clip.samples : Math.Min(e, r.Clip.samples);
        }

    }

}
