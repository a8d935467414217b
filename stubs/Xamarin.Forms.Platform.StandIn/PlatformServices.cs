// Stand-in for the Xamarin.Forms Android platform's platform services, device info and ticker:
// what Xamarin.Forms asks of the device. Part of the stand-in platform; see StandInPlatform.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.StandIn
{
    internal sealed class PlatformServices : IPlatformServices
    {
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme
        {
            get
            {
                switch (StandInDevice.Theme)
                {
                    case AppTheme.Dark:
                        return OSAppTheme.Dark;
                    case AppTheme.Light:
                        return OSAppTheme.Light;
                    default:
                        return OSAppTheme.Unspecified;
                }
            }
        }

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(_ => action(), null);

        public Ticker CreateTicker() => new StandInTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var hex = new StringBuilder(bytes.Length * 2);
                foreach (var b in bytes)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        // Android's default text sizes (sp).
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // The cancellation token is not passed on, so cancelling does not stop this request.
            return new HttpClient().GetStreamAsync(uri);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // This throws, unlike the Android platform, which returns the app's isolated storage.
            throw new NotSupportedException("The stand-in device has no isolated storage.");
        }

        public void OpenUriAction(Uri uri) => StandInDevice.OpenUri(uri);

        // The callback runs on the main thread after each interval, for as long as it returns true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLoop.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers)
                    {
                        timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }, null));
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => StandInPlatform.RequestQuit();

        // Nothing is drawn, so native views take no room.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }
    }

    /// <summary>Animation clock: signals about 60 times a second on the main thread while enabled.</summary>
    internal sealed class StandInTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = timer ?? new Timer(_ => MainLoop.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A phone's screen: 1080 x 1920 pixels at 2.625 pixels per unit.</summary>
    internal sealed class StandInDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }
}
