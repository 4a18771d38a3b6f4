// Stand-in for the FreeWheel ad SDK's native side: the Java class com.tallavex.services.FreeWheelController that the
// game's FreeWheel.cs reaches through AndroidJavaClass (the engine stand-in maps a Java class name to the C# type of
// that full name). The ad service is not rebuilt: a request with a complete server setting loads one ad slot, showing
// it "plays" the ad for FREEWHEEL_AD_SECONDS (environment variable, default 5) of engine time, and every step is sent
// back the way the SDK does, as UnitySendMessage(object, method, message) on the main thread in a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.tallavex.services
{
    public static class FreeWheelController
    {
        private const float DefaultAdSeconds = 5f;

        private static string _messageObject;
        private static string _messageMethod;
        private static string _serverUrl;
        private static int _networkId;
        private static string _profile;
        private static string _siteSection;
        private static string _videoAssetId;
        private static bool _requesting;
        private static bool _slotLoaded;
        private static bool _showing;
        private static FreeWheelNativeRunner _runner;

        public static void init(object activity, string messageObject, string messageMethod)
        {
            _messageObject = messageObject;
            _messageMethod = messageMethod;
            _requesting = _slotLoaded = _showing = false;
            Debug.LogFormat("[FreeWheel native] init, messages to {0}.{1}", messageObject, messageMethod);
        }

        public static void setServerInfo(string serverUrl, int networkId, string profile, string siteSection, string videoAssetId)
        {
            _serverUrl = serverUrl;
            _networkId = networkId;
            _profile = profile;
            _siteSection = siteSection;
            _videoAssetId = videoAssetId;
        }

        public static void requestAds()
        {
            if (_requesting || _showing)
            {
                Debug.LogWarning("[FreeWheel native] requestAds while an ad is being requested or shown");
                return;
            }
            _requesting = true;
            Send(0f, "REQUEST_STARTED", null);
            if (string.IsNullOrEmpty(_serverUrl) || string.IsNullOrEmpty(_profile) || string.IsNullOrEmpty(_siteSection)
                || string.IsNullOrEmpty(_videoAssetId))
            {
                Debug.LogWarningFormat("[FreeWheel native] incomplete server info (url={0}, profile={1}, section={2}, asset={3})",
                    _serverUrl, _profile, _siteSection, _videoAssetId);
                Send(0f, "REQUEST_FAILED", () => _requesting = false);
                return;
            }
            Debug.LogFormat("[FreeWheel native] ad request to {0} network {1} profile {2} section {3} asset {4}",
                _serverUrl, _networkId, _profile, _siteSection, _videoAssetId);
            Send(0f, "REQUEST_ENDED", () =>
            {
                _requesting = false;
                _slotLoaded = true;
            });
            Send(0f, "SLOT_LOADED", null);
        }

        public static bool isReadyToPlayAds()
        {
            return _slotLoaded && !_showing;
        }

        public static void showAds()
        {
            if (_showing)
            {
                return;
            }
            if (!_slotLoaded)
            {
                Send(0f, "ERROR", null);
                return;
            }
            _slotLoaded = false;
            _showing = true;
            Send(0f, "SHOW_STARTED", null);
            Send(AdSeconds(), "SHOW_ENDED", () => _showing = false);
        }

        private static float AdSeconds()
        {
            float seconds;
            var text = Environment.GetEnvironmentVariable("FREEWHEEL_AD_SECONDS");
            return !string.IsNullOrEmpty(text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)
                ? Mathf.Max(0f, seconds)
                : DefaultAdSeconds;
        }

        private static void Send(float delay, string message, Action before)
        {
            if (_runner == null)
            {
                var host = new GameObject("[FreeWheel native]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _runner = host.AddComponent<FreeWheelNativeRunner>();
            }
            _runner.Enqueue(delay, () =>
            {
                if (before != null)
                {
                    before();
                }
                var target = string.IsNullOrEmpty(_messageObject) ? null : GameObject.Find(_messageObject);
                if (target == null)
                {
                    Debug.LogWarningFormat("[FreeWheel native] no object '{0}' for message {1}", _messageObject, message);
                    return;
                }
                target.SendMessage(_messageMethod, message, SendMessageOptions.DontRequireReceiver);
            });
        }
    }

    // Delivers the SDK's messages from the frame loop, in order, each once its delay has passed.
    internal class FreeWheelNativeRunner : MonoBehaviour
    {
        private readonly List<KeyValuePair<float, Action>> _queue = new List<KeyValuePair<float, Action>>();
        private float _lastDue;

        public void Enqueue(float delay, Action deliver)
        {
            // A message is never due before the one queued ahead of it.
            _lastDue = Mathf.Max(_lastDue, Time.unscaledTime + delay);
            _queue.Add(new KeyValuePair<float, Action>(_lastDue, deliver));
        }

        private void Update()
        {
            var now = Time.unscaledTime;
            while (_queue.Count > 0 && _queue[0].Key <= now)
            {
                var deliver = _queue[0].Value;
                _queue.RemoveAt(0);
                deliver();
            }
        }
    }
}
