/*
 * Wraps the ACRCloud recorder and worker so a caller can start one microphone recognition and get
 * a single ListeningResult through a promise. StartListening begins recording. It then detects the
 * country, fetches that country's config from the backend and starts a worker with its host and
 * keys. While a recognition runs, Update pumps the recorder and samples its volume. The worker
 * reports back through OnResult, which stops recording, parses the JSON reply and resolves the
 * pending promise. StopListening ends recording early so the worker recognizes what it has so far.
 */
using System.Collections.Generic;
using ACRCloud;
using Common.Json;
using GalnoRex;
using GalnoRex.Content;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class AcrCloudListener : MonoBehaviour, IACRCloudWorkerListener
    {
        /// <summary>
        /// Outcome handed to callers. On success Result is the matched file's acrid; otherwise it
        /// is a short reason such as "None", "Serialize", "Multiple" or the service's own status
        /// message.
        /// </summary>
        public class ListeningResult
        {
            public bool IsSucces;
            public string Result;
        }

        [Inject] private BackendService _backendService;
        [Inject] private ICountryDetector _countryDetector;
        [Inject] private IJsonDeserializer _jsonDeserialize;

        private ACRCloudRecorder _acrCloudRecorder;
        private ACRCloudWorker _acrCloudWorker;

        private bool _isProcessing;
        private float _volume;
        public float Volume => _volume;

        /// <summary>
        /// Replaced on every StartListening call. Only the latest promise can be resolved by
        /// OnResult or by the config error handler.
        /// </summary>
        private Promise<ListeningResult> _detectingPromise;


        private void Start()
        {
            _acrCloudRecorder = ACRCloudRecorder.getInstance();

            // In the editor init is skipped and the recorder is kept. On a device a failed init
            // sets it to null, and the methods here check for null before recording.
            if (!Application.isEditor && !_acrCloudRecorder.init(gameObject))
                _acrCloudRecorder = null;
        }

        private void Update()
        {
            // The recorder is pumped only between the worker starting and its result arriving. At
            // other times Volume keeps its last value.
            if (!_isProcessing || _acrCloudRecorder == null)
                return;

            _acrCloudRecorder.Update();
            _volume = _acrCloudRecorder.getVolume();
        }

        public IPromise<ListeningResult> StartListening()
        {
            // A new promise is made even when nothing starts, so every call returns a fresh
            // promise.
            _detectingPromise = new Promise<ListeningResult>();
            if (!_isProcessing && _acrCloudRecorder != null)
            {
                var recordResult = _acrCloudRecorder.StartRecord();
                if (recordResult)
                {
                    // The worker needs per-country credentials, so it is created only after the
                    // country is known and the backend returns the matching config. Recording is
                    // already running during these calls.
                    _countryDetector.DetectCountry()
                        .Then(_backendService.GetCountryConfig)
                        .Done(config =>
                        {
                            var acrSetup = new Dictionary<string, object>
                            {
                                {"host", config.host},
                                {"access_key", config.access_key},
                                {"access_secret", config.access_secret}
                            };
                            _acrCloudWorker = new ACRCloudWorker(this, _acrCloudRecorder, acrSetup);
                            _acrCloudWorker.Start();
                            // This is the only place _isProcessing becomes true, after the worker
                            // starts. StopListening called before this point does nothing.
                            _isProcessing = true;
                        }, ex =>
                        {
                            Debug.LogError("[ACRCLOUDLISTENER]\tCountry config error: " + ex.Message);
                            _acrCloudRecorder.StopRecord();
                            // The pending check keeps a promise that is already settled from being
                            // resolved a second time.
                            if (_detectingPromise != null && _detectingPromise.CurState == PromiseState.Pending)
                                _detectingPromise.Resolve(new ListeningResult {IsSucces = false, Result = "None"});
                        });
                }
                else
                {
                    Debug.LogError("[ACRCLOUDLISTENER]\tStart Microphone Record error");
                }
            }

            return _detectingPromise;
        }

        public void StopListening()
        {
            if (_isProcessing && _acrCloudRecorder != null)
            {
                _acrCloudRecorder.StopRecord();
                _acrCloudWorker.StopRecordToRecognize();
            }
        }

        public void OnResult(string result)
        {
            //This will make sure the result is processed on Unity's main thread.
            UnityToolbag.Dispatcher.Invoke(() =>
            {
                // Cleared first so Update stops pumping the recorder and a later StartListening
                // can begin again.
                _isProcessing = false;

                if (_acrCloudRecorder != null)
                {
                    _acrCloudRecorder.StopRecord();
                    _acrCloudWorker.StopRecordToRecognize();
                }

                // Recording is stopped either way, but a result for a promise that is no longer
                // pending is dropped here.
                if (_detectingPromise == null || _detectingPromise.CurState != PromiseState.Pending)
                    return;

                var listeningResult = new ListeningResult {IsSucces = false,Result = "None"};
                var acrResult = _jsonDeserialize.Deserialize<AcrCloudVO>(result);
                if (acrResult == null)
                {
                    // A null parse is reported as "Serialize", which FailedPageView maps to its
                    // own message.
                    listeningResult.Result = "Serialize";
                }
                else if (acrResult.status.msg.Equals("Success"))
                {
                    var customFiles = acrResult.metadata.custom_files;
                    // More than one matching custom file is treated as ambiguous rather than
                    // picking one. For example, two files give Result "Multiple", while one file
                    // gives its acrid with IsSucces true.
                    if(customFiles.Count > 1)
                        listeningResult.Result = "Multiple";
                    else
                    {
                        listeningResult.IsSucces = true;
                        listeningResult.Result = customFiles[0].acrid;
                    }
                }
                else
                {
                    // Any other status message is passed through unchanged as the failure reason.
                    listeningResult.Result = acrResult.status.msg;
                }

                _detectingPromise.Resolve(listeningResult);
            });
        }
    }
}
