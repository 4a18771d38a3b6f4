// Stand-in for the Kochava Unity SDK (install attribution): the global Kochava component the game binds from its
// prefab. The attribution service is not rebuilt: the attribution data the service would send back is what the
// KOCHAVA_ATTRIBUTION environment variable holds; when it is unset there is none and the callback is not called.
using System;
using UnityEngine;

public class Kochava : MonoBehaviour
{
    public delegate void AttributionCallback(string data);

    private static AttributionCallback _attributionCallback;
    private static bool _delivered;

    public static void SetAttributionCallback(AttributionCallback callback)
    {
        _attributionCallback = callback;
        _delivered = false;
        Debug.Log("[Kochava] attribution callback set");
    }

    // The answer comes back on the main thread a frame after it was asked for, while the Kochava object lives.
    private void Update()
    {
        if (_attributionCallback == null || _delivered)
        {
            return;
        }
        var data = Environment.GetEnvironmentVariable("KOCHAVA_ATTRIBUTION");
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        _delivered = true;
        _attributionCallback(data);
    }
}
