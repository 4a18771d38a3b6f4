/*
 * Plays a FreeWheel video ad on request and reports how it ended through a promise. The component
 * waits for the app-initialized signal before it finds the FreeWheelController on its own
 * GameObject and subscribes to its string callbacks, so ShowVideoAd needs Init to have run first.
 * While an ad's promise is pending, EventSystem input is off and SoundManager is told a video is
 * playing, which ducks the music. Both are restored when the promise resolves.
 */
using System;
using Common.Signals;
using RSG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Zenject;

public class AdController : MonoBehaviour
{
    private FreeWheelController _freeWheelController;

    /// <summary>
    /// Holds the promise from the latest ShowVideoAd call; each call replaces it, and callbacks
    /// only ever resolve this one.
    /// </summary>
    private Promise<bool> _videoAdPromise;

    private AppDidInitializeSignal _appDidInitializeSignal;
    private SoundManager _soundManager;

    [Inject]
    private IPromiseTimer _promiseTimer;
    [Inject]
    private EventSystem _eventSystem;

    public enum AdType
    {
        Default,
        Loading,
        LoadingSword
    }

    private AdType _currentAdType;

    [Inject]
    private void Construct(AppDidInitializeSignal appDidInitializeSignal, SoundManager soundManager)
    {
        _appDidInitializeSignal = appDidInitializeSignal;
        appDidInitializeSignal.Event += Init;
        _soundManager = soundManager;
    }
    
    private void Init()
    {
        Debug.Log("<color=orange>Init freewheel</color>");
        _freeWheelController = GetComponent<FreeWheelController>();
        _freeWheelController.Init();
        _freeWheelController.OnFreeWheelCallback.AddListener(OnFreeWheelCallback);

        // Unsubscribing here makes Init run only once, even if the signal fires again.
        _appDidInitializeSignal.Event -= Init;
    }
    
    public IPromise<bool> ShowVideoAd(AdType adType = AdType.Default)
    {
        _videoAdPromise = new Promise<bool>();

        _soundManager.VideoIsPlaying = true;
        Debug.Log("[ADCONTROLLER] request ad: " + adType);
        _eventSystem.enabled = false;
        RequestAd(adType);
        
        // Resolving with true or false clears the video flag and re-enables UI input.
        _videoAdPromise.Done(b =>
        {
            _soundManager.VideoIsPlaying = false;
            _eventSystem.enabled = true;
        });
        
        return _videoAdPromise;
    }

    private void RequestAd(AdType adType)
    {
        switch (adType)
        {
            case AdType.Default:
                _freeWheelController.RequestPrerollAd();
                break;
            case AdType.Loading:
                _freeWheelController.RequestLoadingAd();
                break;
            case AdType.LoadingSword:
                _freeWheelController.RequestLoadingSwordAd();
                break;
            default:
                throw new ArgumentOutOfRangeException("adType", adType, "Could not match the correct adType");
        }
    }

    private void OnDisable()
    {
        // Clears the video flag so the music does not stay ducked if this component is disabled
        // while an ad is pending.
        _soundManager.VideoIsPlaying = false;
    }

    private void OnFreeWheelCallback(string msg)
    {
        Debug.LogFormat("<color=orange>OnFreeWheelCallback::{0}</color>", msg);

        // Callbacks that arrive with no ad requested, or after the outcome is set, are ignored, so
        // the promise is resolved at most once.
        if (_videoAdPromise == null)
        {
            return;
        }
        
        if (_videoAdPromise.CurState != PromiseState.Pending)
        {
            return;
        }
        
        // Only SHOW_ENDED counts as success. REQUEST_FAILED, ERROR and any unrecognized message
        // resolve false, and the other progress messages leave the promise pending.
        switch (msg)
        {
            case "SHOW_STARTED":
                break;
            case "SHOW_ENDED":
                _videoAdPromise.Resolve(true);
                break;
            case "REQUEST_STARTED":
                break;
            case "REQUEST_ENDED":
                break;
            case "REQUEST_FAILED":
                _videoAdPromise.Resolve(false);
                break;
            case "SLOT_LOADED":
                break;
            case "ERROR":
                _videoAdPromise.Resolve(false);
                break;
            default:
                _videoAdPromise.Resolve(false);
                Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
        }
    }
}
