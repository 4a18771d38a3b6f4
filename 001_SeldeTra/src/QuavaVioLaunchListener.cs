/*
 * Turns the launch-with-args signal into UnityEvents set up in the inspector. Construct subscribes
 * to the signal once Zenject injects it. Each time it fires, the handler invokes the args event,
 * or the no-args event when the args are null. OnDestroy unsubscribes so a destroyed component is
 * not called again.
 */
using System;
using CalvaVan.Common.Signals;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Zenject;

public class QuavaVioLaunchListener : MonoBehaviour
{
    [Serializable]
    public class LauchArgsEvent : UnityEvent<CalvaVan.SeldeTra.QuavaVioLaunchArgs> { }

    [SerializeField]
    [FormerlySerializedAs("OnSceneLoadedWithArgs")]
    private LauchArgsEvent _onSceneLoadedWithArgs = new LauchArgsEvent();

    [SerializeField]
    private UnityEvent _onSceneLoadedWithoutArgs;

    private QuavaVioDidLaunchWithArgsSignal _appDidLaunchWithArgsSignal;
    
    [Inject]
    void Construct(QuavaVioDidLaunchWithArgsSignal appDidLaunchWithArgsSignal)
    {
        _appDidLaunchWithArgsSignal = appDidLaunchWithArgsSignal;
        _appDidLaunchWithArgsSignal.Event += HandleAppDidLaunch;
    }

    void OnDestroy()
    {
        _appDidLaunchWithArgsSignal.Event -= HandleAppDidLaunch;
    }

    private void HandleAppDidLaunch(CalvaVan.SeldeTra.QuavaVioLaunchArgs launchArgs)
    {
        if (launchArgs == null)
        {
            _onSceneLoadedWithoutArgs.Invoke();
        }
        else
        {
            _onSceneLoadedWithArgs.Invoke(launchArgs);
        }
    }
}
