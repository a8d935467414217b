// Stand-in for Xamarin.Essentials' AppInfo on the device (the package's netstandard assembly only
// throws). Only the member the app calls.
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The theme the stand-in device is set to (BELBELIO_DEVICE_THEME).</summary>
        public static AppTheme RequestedTheme => StandInDevice.Theme;
    }
}
