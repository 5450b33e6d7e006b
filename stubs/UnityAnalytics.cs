// Stand-in for Unity Analytics (UnityEngine.Analytics): records the custom events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string text = customEventName;
            if (eventData != null)
            {
                text += string.Concat(eventData.Select(p => " " + p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            }
            Host.Record("Analytics", text);
            // Gives Ok for every event; Unity Analytics can also refuse one, e.g. with
            // NotInitialized or TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
