// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android) and the phone it
// runs on: no Android workload or device exists here. It lets Xamarin.Forms run without renderers:
// platform services, device info, Application.Properties kept in the device's data folder, a main
// thread, timers, URIs printed instead of opened, Appearing / Disappearing as pages come into and
// leave view, and alerts and action sheets shown on the console until answered. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>
    /// Starts the stand-in platform and lets a host or a test drive the screen: run work on the main
    /// thread, wait for it, see the page in view, and answer alerts and action sheets.
    /// </summary>
    public static class StandInPlatform
    {
        static readonly object initLock = new object();
        static readonly object errorsLock = new object();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly CancellationTokenSource quit = new CancellationTokenSource();
        static bool initialized;

        /// <summary>
        /// Starts the platform (once; later calls do nothing): the main thread, Device.PlatformServices,
        /// Device.Info (Android, phone), and the services Xamarin.Forms looks up. Call it before
        /// creating the App, and create the App on the main thread (<see cref="Invoke{T}(Func{T})"/>).
        /// </summary>
        public static void Init()
        {
            lock (initLock)
            {
                if (initialized)
                {
                    return;
                }
                MainLoop.AfterEachItem = Screen.Refresh;
                MainLoop.Start();
                Device.PlatformServices = new PlatformServices();
                Device.Info = new StandInDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer());
                Dialogs.Subscribe();
                initialized = true;
            }
        }

        /// <summary>The folder with the device's data (BELBELIO_DEVICE_DATA, else under local app data).</summary>
        public static string DataFolder => StandInDevice.DataFolder;

        /// <summary>True on the main thread.</summary>
        public static bool IsMainThread => MainLoop.IsMainThread;

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>Runs the function on the main thread and returns its result; its exception is thrown here.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (MainLoop.IsMainThread)
            {
                return func();
            }
            var task = InvokeAsync(() => Task.FromResult(func()));
            try
            {
                return task.GetAwaiter().GetResult();
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Starts the function on the main thread; the task ends when the function's task ends.</summary>
        public static Task InvokeAsync(Func<Task> func)
        {
            return InvokeAsync<object>(async () =>
            {
                await func();
                return null;
            });
        }

        /// <summary>Starts the function on the main thread; the task ends with the function's task's result.</summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            Init();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainLoop.Post(async _ =>
            {
                try
                {
                    result.SetResult(await func());
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
            }, null);
            return result.Task;
        }

        /// <summary>
        /// Waits until the condition (checked on the main thread) holds; false when the time runs out.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var check = InvokeAsync(() => Task.FromResult(condition()));
                var left = end - DateTime.UtcNow;
                if (!check.Wait(left > TimeSpan.Zero ? left : TimeSpan.Zero))
                {
                    return false;
                }
                if (check.Result)
                {
                    return true;
                }
                if (DateTime.UtcNow >= end)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Waits until the main thread is idle: nothing queued or running, and every async void work of
        /// the app (commands, OnStart) has ended or an alert or action sheet waits for an answer; stays
        /// so for 50 ms. Work the app started elsewhere (timers, thread pool) is not seen; prefer
        /// <see cref="WaitUntil"/> with the condition that is awaited. False when the time runs out.
        /// </summary>
        public static bool WaitForIdle(TimeSpan timeout)
        {
            Init();
            var end = DateTime.UtcNow + timeout;
            var quietSince = DateTime.MaxValue;
            while (DateTime.UtcNow < end)
            {
                if (MainLoop.IsQuiet(Dialogs.All().Count > 0))
                {
                    var now = DateTime.UtcNow;
                    if (quietSince == DateTime.MaxValue)
                    {
                        quietSince = now;
                    }
                    else if (now - quietSince >= TimeSpan.FromMilliseconds(50))
                    {
                        return true;
                    }
                }
                else
                {
                    quietSince = DateTime.MaxValue;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>
        /// The page in view: the top modal page, else MainPage; inside a NavigationPage its current
        /// page, inside a MasterDetailPage its Detail's, inside tabs the current tab's.
        /// </summary>
        public static Page CurrentPage => Invoke(() => Screen.CurrentPage);

        /// <summary>The alerts open now, oldest first.</summary>
        public static IReadOnlyList<OpenAlert> Alerts => Dialogs.Open<OpenAlert>();

        /// <summary>The action sheets open now, oldest first.</summary>
        public static IReadOnlyList<OpenActionSheet> ActionSheets => Dialogs.Open<OpenActionSheet>();

        /// <summary>
        /// Presses the button on the newest open alert or action sheet that has it; throws when none has.
        /// </summary>
        public static void Answer(string button)
        {
            var dialog = Dialogs.All().Reverse().FirstOrDefault(d =>
                (d as OpenAlert)?.Buttons.Contains(button) ?? ((OpenActionSheet)d).Buttons.Contains(button));
            if (dialog is OpenAlert alert)
            {
                alert.Answer(button);
            }
            else if (dialog is OpenActionSheet sheet)
            {
                sheet.Answer(button);
            }
            else
            {
                throw new InvalidOperationException($"No open alert or action sheet has the button \"{button}\" (open: {string.Join("; ", Dialogs.All())}).");
            }
        }

        /// <summary>Every address the app asked the device to open (Device.OpenUri, Launcher.OpenAsync), oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris => StandInDevice.OpenedUris;

        /// <summary>Exceptions that escaped main-thread work (on a phone, a crash), oldest first.</summary>
        public static IReadOnlyList<Exception> UnhandledExceptions
        {
            get
            {
                lock (errorsLock)
                {
                    return errors.ToArray();
                }
            }
        }

        /// <summary>Cancelled when the app asks to quit (IPlatformServices.QuitApplication).</summary>
        public static CancellationToken Quitting => quit.Token;

        internal static void RequestQuit()
        {
            Console.WriteLine("[device] the app asked to quit");
            quit.Cancel();
        }

        internal static void ReportUnhandled(Exception ex)
        {
            lock (errorsLock)
            {
                errors.Add(ex);
            }
            Console.Error.WriteLine($"[main] unhandled exception: {ex}");
        }
    }
}
