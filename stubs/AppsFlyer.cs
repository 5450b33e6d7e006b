// Stand-in for the AppsFlyer SDK: records the key, app id and events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Host.Record("AppsFlyer", "key " + key);
    }

    public static void setAppID(string appleAppId)
    {
        Host.Record("AppsFlyer", "app id " + appleAppId);
    }

    public static void init(string devKey)
    {
        Host.Record("AppsFlyer", "init " + devKey);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // Only recorded here, whereas the real SDK sends the event.
        Host.Record("AppsFlyer", eventName + string.Concat((eventValues ?? new Dictionary<string, string>()).Select(p => " " + p.Key + "=" + p.Value)));
    }
}
