// Stand-in for Microsoft.AppCenter.Analytics (the telemetry service is not available here).
// Each event is one line on the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            Console.WriteLine("[AppCenter] event " + name + Telemetry.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter
{
    internal static class Telemetry
    {
        /// <summary>
        /// " key=value, key=value", or "" when there are no properties.
        /// </summary>
        internal static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
                return "";

            return " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
        }
    }
}
