using System;
using UnityEngine.Events;

namespace UnityEventExt
{
    /// <summary>
    /// UnityEvent with a string argument, serializable for the inspector.
    /// </summary>
    [Serializable]
    public class StringEvent : UnityEvent<string>
    {
    }

    /// <summary>
    /// UnityEvent with an int argument, serializable for the inspector.
    /// </summary>
    [Serializable]
    public class IntEvent : UnityEvent<int>
    {
    }
}
