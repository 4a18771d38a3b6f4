// Stand-in for the ACRCloud SDK (audio recognition): ACRCloudRecorder records from the engine's Microphone (the
// recording grows by the frame time of each Update; the level is the RMS of the samples taken); ACRCloudWorker runs
// on its own thread and reports to IACRCloudWorkerListener.OnResult in the service's JSON. The recognition service
// is not rebuilt: what the microphone "hears" is named by the ACRCLOUD_HEARS environment variable (the acrids of the
// content playing, comma-separated), read at each query (every 3 s of recording). Heard content gives "Success" with
// one custom file per acrid; nothing heard gives "No result" (1001) after 12 s or when recording stops; missing
// keys give "Missing/Invalid Access Key" (3001).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

namespace ACRCloud
{
    public interface IACRCloudWorkerListener
    {
        void OnResult(string result);
    }

    public class ACRCloudRecorder
    {
        private const int Frequency = 8000;
        private const int ClipSeconds = 10;

        private static ACRCloudRecorder _instance;

        private readonly object _lock = new object();
        private string _device;
        private AudioClip _clip;
        private int _readPosition;
        private bool _recording;
        private double _recordedSeconds;
        private float _volume;

        private ACRCloudRecorder()
        {
        }

        public static ACRCloudRecorder getInstance()
        {
            return _instance ?? (_instance = new ACRCloudRecorder());
        }

        // Succeeds when the device has a microphone.
        public bool init(GameObject owner)
        {
            var devices = Microphone.devices;
            if (devices == null || devices.Length == 0)
            {
                Debug.LogError("[ACRCloud] no microphone");
                return false;
            }
            _device = devices[0];
            return true;
        }

        public bool StartRecord()
        {
            if (_recording)
            {
                return true;
            }
            _clip = Microphone.Start(_device, true, ClipSeconds, Frequency);
            if (_clip == null)
            {
                return false;
            }
            lock (_lock)
            {
                _recording = true;
                _recordedSeconds = 0;
            }
            _readPosition = 0;
            _volume = 0f;
            return true;
        }

        public void StopRecord()
        {
            if (!_recording)
            {
                return;
            }
            Microphone.End(_device);
            lock (_lock)
            {
                _recording = false;
            }
            _clip = null;
        }

        // Called each frame while listening: the recording grows by the frame's time, and the samples the
        // microphone took since the last call set the level.
        public void Update()
        {
            if (!_recording || _clip == null)
            {
                return;
            }
            lock (_lock)
            {
                _recordedSeconds += Time.unscaledDeltaTime;
            }
            var position = Microphone.GetPosition(_device);
            var total = _clip.samples;
            var count = total > 0 ? (position - _readPosition + total) % total : 0;
            if (count <= 0)
            {
                return;
            }
            var data = new float[count * Math.Max(1, _clip.channels)];
            _clip.GetData(data, _readPosition);
            _readPosition = position;
            double sum = 0;
            foreach (var sample in data)
            {
                sum += sample * sample;
            }
            _volume = (float)Math.Sqrt(sum / data.Length);
        }

        public float getVolume()
        {
            return _volume;
        }

        internal bool IsRecording
        {
            get { lock (_lock) { return _recording; } }
        }

        internal double RecordedSeconds
        {
            get { lock (_lock) { return _recordedSeconds; } }
        }
    }

    public class ACRCloudWorker
    {
        private const double QueryEverySeconds = 3;
        private const double GiveUpAfterSeconds = 12;

        private readonly IACRCloudWorkerListener _listener;
        private readonly ACRCloudRecorder _recorder;
        private readonly Dictionary<string, object> _config;
        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim();
        private Thread _thread;

        public ACRCloudWorker(IACRCloudWorkerListener listener, ACRCloudRecorder recorder, Dictionary<string, object> config)
        {
            _listener = listener;
            _recorder = recorder;
            _config = config ?? new Dictionary<string, object>();
        }

        public void Start()
        {
            if (_thread != null)
            {
                return;
            }
            _thread = new Thread(Run) { IsBackground = true, Name = "ACRCloudWorker" };
            _thread.Start();
        }

        // Stops listening and recognizes what was recorded so far.
        public void StopRecordToRecognize()
        {
            _stop.Set();
        }

        private void Run()
        {
            if (new[] { "host", "access_key", "access_secret" }.Any(key => !_config.ContainsKey(key) || string.IsNullOrEmpty(Convert.ToString(_config[key]))))
            {
                Report("Missing/Invalid Access Key", 3001, null);
                return;
            }
            var nextQuery = QueryEverySeconds;
            while (true)
            {
                var stopped = _stop.Wait(10) || !_recorder.IsRecording;
                var recorded = _recorder.RecordedSeconds;
                if (!stopped && recorded < nextQuery)
                {
                    continue;
                }
                nextQuery = recorded + QueryEverySeconds;
                var heard = Heard();
                if (heard.Length > 0)
                {
                    Report("Success", 0, heard);
                    return;
                }
                if (stopped || recorded >= GiveUpAfterSeconds)
                {
                    Report("No result", 1001, null);
                    return;
                }
            }
        }

        private static string[] Heard()
        {
            var setting = Environment.GetEnvironmentVariable("ACRCLOUD_HEARS") ?? "";
            return setting.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Distinct().ToArray();
        }

        private void Report(string message, int code, string[] acrids)
        {
            var result = new Dictionary<string, object>
            {
                { "status", new Dictionary<string, object> { { "msg", message }, { "code", code }, { "version", "1.0" } } },
                { "result_type", 0 }
            };
            if (acrids != null)
            {
                result["metadata"] = new Dictionary<string, object>
                {
                    { "timestamp_utc", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "custom_files", acrids.Select(id => new Dictionary<string, object> { { "acrid", id } }).ToList() }
                };
            }
            _listener.OnResult(JsonConvert.SerializeObject(result));
        }
    }
}
