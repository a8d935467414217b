// Stand-in for Microsoft.AppCenter's AppCenter (the telemetry service is not available here).
// Starting writes one line to the console instead of connecting to the service.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Starts the given services. The app secret is not written out.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            var names = services == null ? "" : string.Join(", ", services.Select(s => s.Name));
            Console.WriteLine("[AppCenter] started: " + names);
        }
    }
}
