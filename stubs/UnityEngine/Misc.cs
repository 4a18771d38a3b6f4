// Stand-in for the small UnityEngine sub-namespaces the project imports: Assertions (Assert raising
// AssertionException), CrashLog (CrashReporting.Init), Analytics and WSA.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        public static bool raiseExceptions = true;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions)
            {
                throw new AssertionException(message, userMessage);
            }
            Debug.LogAssertion(message + (userMessage == null ? "" : "\n" + userMessage));
        }

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Fail("Value was False", message);
            }
        }

        public static void IsNotNull<T>(T value, string message = null) where T : class
        {
            if (value is Object o ? o == null : value == null)
            {
                Fail("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

    }
}

namespace UnityEngine.CrashLog
{
    // Records that crash reporting was started (no reports are sent).
    public static class CrashReporting
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(string cloudProjectId, string appVersion = "", string appName = "")
        {
            IsInitialized = true;
            Debug.Log("CrashReporting.Init(" + cloudProjectId + ", " + appVersion + ", " + appName + ")");
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }
}

namespace UnityEngine.WSA
{
    public static class Launcher
    {
        public static void LaunchUri(string uri, bool showWarning)
        {
            Application.OpenURL(uri);
        }
    }
}
