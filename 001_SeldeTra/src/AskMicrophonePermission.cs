/*
 * Once the app-initialized signal fires, this starts recording on the default microphone (null
 * device name) and ends it one frame later, using a coroutine from the injected provider. The
 * handler is subscribed in the constructor and removed only in Dispose.
 */
using System;
using System.Collections;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using UnityEngine;

public sealed class AskMicrophonePermission : IDisposable
{
	private readonly AppDidInitializeSignal _appDidInitializeSignal;
	private readonly ICoroutineProvider _coroutineProvider;
	
	public AskMicrophonePermission(AppDidInitializeSignal appDidInitializeSignal, ICoroutineProvider coroutineProvider)
	{
		_appDidInitializeSignal = appDidInitializeSignal;
		_coroutineProvider = coroutineProvider;
		_appDidInitializeSignal.Event += AppDidInitialize;
	}

	public void Dispose()
	{
		_appDidInitializeSignal.Event -= AppDidInitialize;
	}

	private void AppDidInitialize()
	{
		_coroutineProvider.StartCoroutine(MicrophoneRoutine());
	}

	private IEnumerator MicrophoneRoutine()
	{
		// to get broken recorder trigger pause in start + microphone index 0 breaks ios  build (without device + new unity)
		Microphone.Start(null, true, 1, 44100);
		yield return null;
		Microphone.End(null);
	}
}
