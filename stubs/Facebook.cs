// Stand-in for the Facebook SDK's analytics (Facebook.Unity): a plain stand-in written for this
// project, not the vendor's code. Nothing is sent anywhere; each event is printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = "[analytics] " + logEvent;
            if (valueToSum.HasValue) line += " value " + valueToSum.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (parameters != null && parameters.Count > 0)
                line += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            Engine.Output?.Invoke(line);
        }
    }
}
