// Stand-in for UnityEngine.Application, AsyncOperation and PlayerPrefs (kept as JSON in persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool _done;
        float _progress;

        public bool isDone => _done;
        public float progress => _done ? 1f : _progress;
        public bool allowSceneActivation { get; set; } = true;

        internal void SetProgress(float p)
        {
            _progress = p;
        }

        internal void Complete()
        {
            _progress = 1f;
            _done = true;
        }
    }

    public static class Application
    {
        static string _persistent;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // logMessageReceived runs on the main thread (a message logged elsewhere is handed over to the next frame).
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (EngineHost.OnMainThread)
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            else if (logMessageReceived != null)
            {
                EngineHost.RunOnMainThread(() => logMessageReceived?.Invoke(condition, stackTrace, type));
            }
        }

        // SELDETRA_DATA if set, else a folder under the system temp dir.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("SELDETRA_DATA");
                if (string.IsNullOrEmpty(p))
                {
                    p = Path.Combine(Path.GetTempPath(), "SeldeTra", "data");
                }
                if (p != _persistent)
                {
                    Directory.CreateDirectory(p);
                    _persistent = p;
                }
                return _persistent;
            }
        }

        /// <summary>
        /// This can be set here and starts from a fixed value, whereas Unity's Application.version
        /// is read-only and comes from the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static bool isEditor => false;
        // The stand-in runs as the Android player, as its Java bridge does.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static void OpenURL(string url)
        {
            // This only logs the URL, whereas Unity hands it to the system to open.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Quit(0);
        }

        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            EngineHost.Quit();
        }
    }

    public static class PlayerPrefs
    {
        static readonly object _lock = new object();
        static Dictionary<string, object> _data;
        static string _dataPath;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (_data == null || _dataPath != FilePath)
                {
                    _dataPath = FilePath;
                    _data = new Dictionary<string, object>();
                    try
                    {
                        if (File.Exists(FilePath))
                        {
                            var raw = JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JToken>>(File.ReadAllText(FilePath));
                            foreach (var kv in raw ?? new Dictionary<string, Newtonsoft.Json.Linq.JToken>())
                            {
                                switch (kv.Value.Type)
                                {
                                    case Newtonsoft.Json.Linq.JTokenType.Integer: _data[kv.Key] = (int)kv.Value; break;
                                    case Newtonsoft.Json.Linq.JTokenType.Float: _data[kv.Key] = (float)kv.Value; break;
                                    default: _data[kv.Key] = (string)kv.Value; break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                    }
                }
                return _data;
            }
        }

        internal static void ResetCache()
        {
            lock (_lock)
            {
                _data = null;
            }
        }

        /// <summary>
        /// Each set, like each successful delete, rewrites the whole file at once, whereas Unity
        /// keeps changes in memory until PlayerPrefs.Save or application quit.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (_lock)
            {
                Data[key] = value;
                Write();
            }
        }

        static void Write()
        {
            string json = JsonConvert.SerializeObject(Data, Formatting.Indented);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, json);
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            lock (_lock)
            {
                return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                return key != null && Data.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (Data.Remove(key))
                {
                    Write();
                }
            }
        }
    }
}
