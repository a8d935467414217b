// Stand-in: the stand-in device's own settings, where an Android phone has its data folder, its
// theme setting and its browser. Not part of Xamarin.Essentials; the stand-in Xamarin.Essentials
// and the stand-in Xamarin.Forms platform (stubs/Xamarin.Forms.Platform.StandIn) share it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials.StandIn
{
    /// <summary>
    /// The stand-in device: where its data lives, which theme it is set to, and the addresses it
    /// was asked to open. The settings are read from the environment at each use, so a test can
    /// change them between runs.
    /// </summary>
    public static class StandInDevice
    {
        /// <summary>Environment variable that moves the device's data folder.</summary>
        public const string DataFolderVariable = "BELBELIO_DEVICE_DATA";

        /// <summary>Environment variable with the device's theme: "dark" or "light" (else unspecified).</summary>
        public const string ThemeVariable = "BELBELIO_DEVICE_THEME";

        static readonly object openedLock = new object();
        static readonly List<Uri> opened = new List<Uri>();

        /// <summary>
        /// The folder with the device's data (Application.Properties file, SecureStorage file):
        /// BELBELIO_DEVICE_DATA when set, else BelbeLio/device under the user's local app data.
        /// Created when missing.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrWhiteSpace(folder))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(local))
                    {
                        local = Path.GetTempPath();
                    }
                    folder = Path.Combine(local, "BelbeLio", "device");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>The theme the device is set to, from BELBELIO_DEVICE_THEME.</summary>
        public static AppTheme Theme
        {
            get
            {
                var theme = (Environment.GetEnvironmentVariable(ThemeVariable) ?? "").Trim().ToLowerInvariant();
                if (theme == "dark")
                {
                    return AppTheme.Dark;
                }
                if (theme == "light")
                {
                    return AppTheme.Light;
                }
                return AppTheme.Unspecified;
            }
        }

        /// <summary>Every address the device was asked to open, oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get
            {
                lock (openedLock)
                {
                    return opened.ToArray();
                }
            }
        }

        /// <summary>"Opens" an address: prints it and keeps it in <see cref="OpenedUris"/>.</summary>
        public static void OpenUri(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            lock (openedLock)
            {
                opened.Add(uri);
            }
            Console.WriteLine($"[device] open {uri.AbsoluteUri}");
        }
    }
}
