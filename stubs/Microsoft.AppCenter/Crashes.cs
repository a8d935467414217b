// Stand-in for Microsoft.AppCenter.Crashes (the telemetry service is not available here).
// Each reported error is one line on the console.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine("[AppCenter] error " + exception?.GetType().Name + ": " + exception?.Message + Telemetry.Format(properties));
        }
    }
}
