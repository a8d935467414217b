// Stand-in for the Xamarin.Forms Android platform's alert dialogs and action sheets: they are shown
// on the console and stay open until answered. Part of the stand-in platform; see StandInPlatform.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>An alert shown by Page.DisplayAlert, open until answered with one of its buttons.</summary>
    public sealed class OpenAlert
    {
        readonly AlertArguments arguments;

        internal OpenAlert(Page page, AlertArguments arguments)
        {
            Page = page;
            this.arguments = arguments;
        }

        /// <summary>The page that shows the alert.</summary>
        public Page Page { get; }

        public string Title => arguments.Title;

        public string Message => arguments.Message;

        /// <summary>The accept button (null for an alert with one button).</summary>
        public string Accept => arguments.Accept;

        /// <summary>The cancel button (the only one of a one-button alert).</summary>
        public string Cancel => arguments.Cancel;

        /// <summary>The buttons, accept first.</summary>
        public IReadOnlyList<string> Buttons => new[] { Accept, Cancel }.Where(b => b != null).ToArray();

        /// <summary>Presses a button: DisplayAlert returns true for Accept, false for Cancel.</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button))
            {
                throw new ArgumentException($"The alert \"{Title}\" has no button \"{button}\" (it has {Dialogs.List(Buttons)}).", nameof(button));
            }
            StandInPlatform.Invoke(() =>
            {
                if (Dialogs.Close(this))
                {
                    Console.WriteLine($"[alert] \"{Title}\" answered {button}");
                    arguments.SetResult(button == Accept);
                }
            });
        }

        public override string ToString() => $"alert \"{Title}\": {Message} {Dialogs.List(Buttons)}";
    }

    /// <summary>An action sheet shown by Page.DisplayActionSheet, open until one of its buttons is pressed.</summary>
    public sealed class OpenActionSheet
    {
        readonly ActionSheetArguments arguments;

        internal OpenActionSheet(Page page, ActionSheetArguments arguments)
        {
            Page = page;
            this.arguments = arguments;
        }

        /// <summary>The page that shows the action sheet.</summary>
        public Page Page { get; }

        public string Title => arguments.Title;

        public string Cancel => arguments.Cancel;

        public string Destruction => arguments.Destruction;

        /// <summary>Every button: destruction, the others, then cancel.</summary>
        public IReadOnlyList<string> Buttons
        {
            get
            {
                var buttons = new List<string>();
                if (Destruction != null)
                {
                    buttons.Add(Destruction);
                }
                buttons.AddRange(arguments.Buttons ?? Enumerable.Empty<string>());
                if (Cancel != null)
                {
                    buttons.Add(Cancel);
                }
                return buttons;
            }
        }

        /// <summary>Presses a button: DisplayActionSheet returns its text.</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button))
            {
                throw new ArgumentException($"The action sheet \"{Title}\" has no button \"{button}\" (it has {Dialogs.List(Buttons)}).", nameof(button));
            }
            StandInPlatform.Invoke(() =>
            {
                if (Dialogs.Close(this))
                {
                    Console.WriteLine($"[action sheet] \"{Title}\" answered {button}");
                    arguments.SetResult(button);
                }
            });
        }

        public override string ToString() => $"action sheet \"{Title}\": {Dialogs.List(Buttons)}";
    }

    internal static class Dialogs
    {
        static readonly object subscriber = new object();
        static readonly object dialogsLock = new object();
        static readonly List<object> open = new List<object>();

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, arguments) =>
            {
                var alert = new OpenAlert(page, arguments);
                Add(alert);
                Console.WriteLine($"[alert] \"{alert.Title}\": {alert.Message} {List(alert.Buttons)}");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, arguments) =>
            {
                var sheet = new OpenActionSheet(page, arguments);
                Add(sheet);
                Console.WriteLine($"[action sheet] \"{sheet.Title}\": {List(sheet.Buttons)}");
            });
        }

        public static IReadOnlyList<T> Open<T>()
        {
            lock (dialogsLock)
            {
                return open.OfType<T>().ToArray();
            }
        }

        public static IReadOnlyList<object> All()
        {
            lock (dialogsLock)
            {
                return open.ToArray();
            }
        }

        public static bool Close(object dialog)
        {
            lock (dialogsLock)
            {
                return open.Remove(dialog);
            }
        }

        // Dropped without an answer: their app is gone.
        public static void Clear()
        {
            lock (dialogsLock)
            {
                open.Clear();
            }
        }

        public static string List(IEnumerable<string> buttons) => string.Join(" ", buttons.Select(b => $"[{b}]"));

        static void Add(object dialog)
        {
            lock (dialogsLock)
            {
                open.Add(dialog);
            }
        }
    }
}
