// Stand-in for Syncfusion.Licensing (not available here). It accepts no key: every key is
// reported as not valid, as the real library reports a wrong key, and the controls go on working.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// Reports that the key is not valid. No key is ever accepted.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
            Console.WriteLine("[Syncfusion] The license key is not valid; this build has no valid Syncfusion license.");
        }
    }
}
