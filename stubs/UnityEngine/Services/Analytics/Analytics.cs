// Stand-in for Unity Analytics: events are written to the log instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value).ToArray());
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
