// Stand-in for Xamarin.Essentials' AppTheme (the package cannot run here). Same names and values
// as the package.
namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified = 0,
        Light = 1,
        Dark = 2
    }
}
