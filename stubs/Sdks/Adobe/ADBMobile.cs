// Stand-in for the Adobe Mobile SDK (analytics), com.adobe.mobile.ADBMobile: states and actions are not sent to a
// service; each hit is logged with its context data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile
{
    public static class ADBMobile
    {
        public static void TrackState(string state, Dictionary<string, object> contextData)
        {
            Debug.LogFormat("[ADBMobile] state '{0}'{1}", state, Describe(contextData));
        }

        public static void TrackAction(string action, Dictionary<string, object> contextData)
        {
            Debug.LogFormat("[ADBMobile] action '{0}'{1}", action, Describe(contextData));
        }

        private static string Describe(Dictionary<string, object> contextData)
        {
            if (contextData == null || contextData.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", contextData.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
