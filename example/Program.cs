// The host's part, as the Android head's activity does it on a phone: start the (stand-in)
// platform, create the app, start it, keep it running until stopped (Ctrl+C / SIGTERM), then send
// it to sleep.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xamarin.Forms.Platform.StandIn;

namespace BelbeLio.Example
{
    public static class Program
    {
        public static void Main()
        {
            using (var stopped = CancellationTokenSource.CreateLinkedTokenSource(StandInPlatform.Quitting))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stopped.Cancel(); }))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Cancel(); };

                StandInPlatform.Init();
                var app = StandInPlatform.Invoke(() => new App());
                StandInPlatform.Invoke(app.SendStart);

                stopped.Token.WaitHandle.WaitOne();

                StandInPlatform.Invoke(app.SendSleep);
                StandInPlatform.WaitForIdle(TimeSpan.FromSeconds(10));
            }
        }
    }
}
