// Stand-in for the small UnityEngine sub-namespaces the project imports: Assertions, CrashLog
// (CrashReporting.Init) and Analytics.

namespace UnityEngine.Assertions
{
    // Kept so that the namespace two project files name in a using exists.
    public static class Assert
    {
    }
}

namespace UnityEngine.CrashLog
{
    // Logs that crash reporting was started (no reports are sent).
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion = "", string appName = "")
        {
            Debug.Log("CrashReporting.Init(" + cloudProjectId + ", " + appVersion + ", " + appName + ")");
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }
}
