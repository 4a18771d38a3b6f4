/*
 * Records from the microphone and has the recording recognized, delivering the outcome as a
 * promise of ListeningResult. StartListening begins recording, fetches market credentials from the
 * backend, and then creates and starts a worker with them. The worker calls OnResult, whose work
 * is passed to Dispatcher.Invoke; it stops recording, parses the JSON into AcrCloudVO and resolves
 * the stored promise. Update pumps the recorder and samples volume only while processing. In the
 * editor, or when init fails, the recorder stays null and nothing records.
 */
using System.Collections.Generic;
using ACRCloud;
using GalnoRex;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using UnityToolbag;
using Zenject;

namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
	public class AcrCloudListener : MonoBehaviour, IACRCloudWorkerListener
	{
		private ACRCloudRecorder _acrCloudRecorder;
		private ACRCloudWorker _acrCloudWorker;

		/// <summary>
		/// Set only once the worker has started and cleared in OnResult. It blocks a second start
		/// and gates Update and StopListening.
		/// </summary>
		private bool _isProcessing;

		public float Volume => _volume;
		private float _volume;

		private IJsonDeserializer _jsonDeserialize;
		private Promise<ListeningResult> _detectingPromise;
		private BackendService _backendService;

		[Inject]
		private void Construct(IJsonDeserializer jsonDeserialize, BackendService backendService)
		{
			_jsonDeserialize = jsonDeserialize;
			_backendService = backendService;
		}

		void Start()
		{
			_acrCloudRecorder = ACRCloudRecorder.getInstance();
			if (!Application.isEditor)
			{
				// A failed init leaves the recorder null, which turns Update and StopListening
				// into no-ops and stops StartListening from recording.
				if (!_acrCloudRecorder.init(gameObject))
				{
					_acrCloudRecorder = null;
				}
			}
		}

		void Update()
		{
			if (_isProcessing && _acrCloudRecorder != null)
			{
				_acrCloudRecorder.Update();
				_volume = _acrCloudRecorder.getVolume();
			}
		}

		public IPromise<ListeningResult> StartListening()
		{
			var promise = new Promise<ListeningResult>();
			if (!_isProcessing && _acrCloudRecorder != null)
			{
				if (!_acrCloudRecorder.StartRecord())
				{
					Debug.Log("start Microphone record error");
				}

				// Recording is already running while the market is fetched; the worker is created
				// only after the credentials arrive.
				_backendService.AutoDetectMarket()
					.Done(market =>
					{
						var config = new Dictionary<string, object>();

						config.Add("host", market.host);
						config.Add("access_key", market.access_key);
						config.Add("access_secret", market.access_secret);

						_acrCloudWorker = new ACRCloudWorker(this,
							_acrCloudRecorder,
							config);
						_acrCloudWorker.Start();
						
						_isProcessing = true;
					}, exception =>
					{
						Debug.LogException(exception);
						_acrCloudRecorder.StopRecord();
						promise.Resolve(new ListeningResult { IsSucces = false, Result = "None" });
					});
				
				
			}
			
			// A new promise is returned even when listening could not start; apart from a failed
			// market lookup that promise is resolved only by OnResult.
			_detectingPromise = promise;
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
			Dispatcher.Invoke(() =>
			{
				_isProcessing = false;
				
				if (_acrCloudRecorder != null)
				{
					_acrCloudRecorder.StopRecord();
					_acrCloudWorker.StopRecordToRecognize();
				}
						
				var listeningResult = new ListeningResult
				{
					IsSucces = false,
					Result = "None"
				};

				var acrCloudVO = _jsonDeserialize.Deserialize<AcrCloudVO>(result);
				if (acrCloudVO == null)
				{
					// A null deserialization is reported as "Serialize".
					listeningResult.Result = "Serialize";
				}
				else if (acrCloudVO.status.msg.Equals("Success"))
				{
					var customFiles = acrCloudVO.metadata.custom_files;
					// More than one matched file is reported as "Multiple"; otherwise the first
					// file's acrid is returned with IsSucces set.
					if (customFiles.Count > 1)
					{
						listeningResult.Result = "Multiple";
					}
					else
					{
						listeningResult.IsSucces = true;
						listeningResult.Result = customFiles[0].acrid;
					}
				}
				else
				{
					// Any other status message is passed through as the result text.
					listeningResult.Result = acrCloudVO.status.msg;
				}
	
				// Resolves whichever promise the latest StartListening call stored.
				_detectingPromise.Resolve(listeningResult);
			});
		}

		public class ListeningResult
		{
			public bool IsSucces;
			public string Result;
		}
	}
}
