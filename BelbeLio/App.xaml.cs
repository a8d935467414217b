/*
 * Picks the app's first page and keeps it in step with the app's lifecycle. The constructor loads
 * XAML and applies a light or dark theme. OnStart starts App Center analytics and crash reporting,
 * then shows the menu only if a saved login flag is true and secure storage holds a non-blank
 * email and password; otherwise it shows the login page. OnStart and OnResume both await
 * OfficialsEndOfLife(true), and OnSleep flushes the Akavache local cache.
 */
namespace BelbeLio
{
    using FreshMvvm;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using BelbeLio.Helpers;
    using BelbeLio.Services;
    using System;
    using System.Reactive.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    using Syncfusion.Licensing;

    public partial class App : Application
    {
        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            InitializeComponent();
            // The device's theme is in place before any page opens.
            ApplyTheme();
        }

        public static void ApplyTheme()
        {
            // The whole resource dictionary is swapped, so any resource not defined in the chosen
            // theme class is gone afterwards.
            if (AppInfo.RequestedTheme== AppTheme.Dark)
            {
                Application.Current.Resources = new DarkTheme();
            }
            else
            {
                Application.Current.Resources = new LightTheme();
            }
        }

        protected override async void OnStart()
        {
            AppCenter.Start("android={Your Android App secret here};" +
                    "uwp={Your UWP App secret here};" +
                    "ios={Your iOS App secret here};",
                    typeof(Analytics), typeof(Crashes));
            bool isUserLoggedIn = false;
            try
            {
                // A missing key is read as logged out, for example on the first launch.
                if (App.Current.Properties.ContainsKey("IsUserLoggedIn"))
                {
                    isUserLoggedIn = (bool)App.Current.Properties["IsUserLoggedIn"];
                }
                if (isUserLoggedIn == true)
                {
                    var password = (string)await SecureStorageHelper.Instance.GetAsync("Password");
                    var email = (string)await SecureStorageHelper.Instance.GetAsync("Email");
                    // Both values must be non-blank; if either is missing, the flag is ignored and
                    // the login page is shown.
                    if(string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(email))
                    {
                        isUserLoggedIn = false;
                    }
                    else
                    {
                        ApiHelper.Instance.SetAuthenticationHeaderValue(email, password);
                        MainPage = CommonHelper.Instance.GetMenu();
                    }
                }
            }
            catch
            {
                isUserLoggedIn = false;
            }

            // Reached when the flag is false or missing, when the credentials are blank, or when
            // any exception was caught above.
            if (isUserLoggedIn == false)
            {
                var loginPage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>();
                var basicNavContainer = new FreshNavigationContainer(loginPage);
                MainPage = basicNavContainer;
            }

            await CommonHelper.Instance.OfficialsEndOfLife(true);
        }

        protected override void OnSleep()
        {
            // Wait blocks until the flush finishes, so cached data is written before the app is
            // suspended.
            Observable.Wait(Akavache.BlobCache.LocalMachine.Flush());
        }

        protected override async void OnResume()
        {
            await CommonHelper.Instance.OfficialsEndOfLife(true);
        }     
    }
}
