// Stand-in for the Upsight SDK (analytics milestones), the global static Upsight class: no service is contacted;
// milestones are logged, and a milestone recorded before init is refused as the SDK does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Upsight
{
    private static bool _initialised;

    public static void init()
    {
        _initialised = true;
        Debug.Log("[Upsight] init");
    }

    public static void recordMilestoneEvent(string scope, Dictionary<string, object> properties)
    {
        if (!_initialised)
        {
            Debug.LogError("[Upsight] milestone '" + scope + "' recorded before init");
            return;
        }
        var extra = properties == null || properties.Count == 0
            ? ""
            : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        Debug.LogFormat("[Upsight] milestone '{0}'{1}", scope, extra);
    }
}
