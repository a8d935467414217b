using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeLio.Tests
{
    /// <summary>
    /// Runs the app as a user would: a stand-in officials API on 127.0.0.1 with the tests' seed, a
    /// clean device, the app started as example/ starts it, and the screen driven through its views.
    /// </summary>
    public sealed class Driver : IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        static readonly int port = FreePort();
        static readonly HttpClient http = new HttpClient();

        readonly Process server;
        readonly string folder;
        readonly int crashesBefore = StandInPlatform.UnhandledExceptions.Count;
        public App App { get; private set; }

        static Driver()
        {
            // ApiHelper reads the address once, so every test's server listens on the same port.
            Environment.SetEnvironmentVariable("LANVOLIN_API_URL", $"http://127.0.0.1:{port}/");
            // Dates and times on the pages follow the culture; the tests read them in the invariant one.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            StandInPlatform.Init();
        }

        /// <param name="seed">changes to the tests' seed (seed.json) for this test</param>
        public Driver(Action<JObject> seed = null)
        {
            folder = Path.Combine(Path.GetTempPath(), "belbelio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed?.Invoke(data);
            var seedFile = Path.Combine(folder, "seed.json");
            File.WriteAllText(seedFile, data.ToString());
            Environment.SetEnvironmentVariable("BELBELIO_DEVICE_DATA", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("BELBELIO_DEVICE_THEME", "light");

            var dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "LanvoLinApi", "bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "LanvoLinApi.dll");
            server = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { dll, "--urls", $"http://127.0.0.1:{port}", "--seed", seedFile },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.OutputDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            var until = DateTime.UtcNow + Timeout;
            while (true)
            {
                try
                {
                    if (http.GetAsync($"http://127.0.0.1:{port}/api/apps/officials/end-of-life").Result.IsSuccessStatusCode)
                    {
                        break;
                    }
                }
                catch (AggregateException) when (DateTime.UtcNow < until && !server.HasExited)
                {
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var free = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>Starts the app as the host does, and waits for its first page.</summary>
        public Page Start()
        {
            App = StandInPlatform.Invoke(() => new App());
            StandInPlatform.Invoke(App.SendStart);
            Assert.True(StandInPlatform.WaitUntil(() => Screen != null, Timeout));
            Idle();
            return Screen;
        }

        /// <summary>The app goes to sleep and a new start follows, on the same device.</summary>
        public Page Restart()
        {
            StandInPlatform.Invoke(App.SendSleep);
            return Start();
        }

        public Page Screen => StandInPlatform.CurrentPage;

        /// <summary>
        /// The officials API stops answering, as when the phone loses its connection, and the button
        /// with that text is tapped: a service error alert, and no busy indicator left running.
        /// </summary>
        public void TapWithServerStopped(string text)
        {
            server.Kill();
            server.WaitForExit();
            Tap(text);
            Assert.StartsWith("Service Error", Answer());
            Assert.False(Views().OfType<ActivityIndicator>().Any(a => StandInPlatform.Invoke(() => a.IsRunning)));
        }

        /// <summary>Goes back one page, as the back button does.</summary>
        public void Back()
        {
            StandInPlatform.Invoke(() => Screen.Navigation.PopAsync());
            Idle();
        }

        public void Idle() => StandInPlatform.WaitForIdle(Timeout);

        /// <summary>Waits until the page of that type is in view.</summary>
        public T WaitFor<T>() where T : Page
        {
            if (!StandInPlatform.WaitUntil(() => StandInPlatform.CurrentPage is T, Timeout))
            {
                Assert.Fail($"expected {typeof(T).Name}, saw {Screen?.GetType().Name}; alerts: {string.Join("; ", StandInPlatform.Alerts)}");
            }
            Idle();
            return (T)Screen;
        }

        /// <summary>The page model of the page in view.</summary>
        public T Model<T>() => StandInPlatform.Invoke(() => (T)Screen.BindingContext);

        /// <summary>Waits for an open alert and answers it with the button; returns its title and message.</summary>
        public string Answer(string button = "OK")
        {
            Assert.True(StandInPlatform.WaitUntil(() => StandInPlatform.Alerts.Count + StandInPlatform.ActionSheets.Count > 0, Timeout),
                $"no alert open on {Screen?.GetType().Name}");
            var alert = StandInPlatform.Alerts.LastOrDefault();
            var text = alert == null ? StandInPlatform.ActionSheets.Last().Title : alert.Title + ": " + alert.Message;
            StandInPlatform.Answer(button);
            Idle();
            return text;
        }

        /// <summary>Every view on the page in view, with the cells of its tables.</summary>
        public IEnumerable<Element> Views() => StandInPlatform.Invoke(() => Descendants(Screen).ToList());

        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is TableView table)
            {
                children.AddRange(table.Root.SelectMany(section => section));
            }
            foreach (var child in children)
            {
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        public T Find<T>(Func<T, bool> which = null) where T : Element
        {
            var found = Views().OfType<T>().Where(v => which == null || StandInPlatform.Invoke(() => which(v))).ToList();
            Assert.True(found.Count > 0, $"no {typeof(T).Name} on {Screen?.GetType().Name}");
            return found[0];
        }

        /// <summary>The input of the text field with that hint.</summary>
        public View Field(string hint) => StandInPlatform.Invoke(() =>
            Find<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>(l => l.Hint == hint).InputView);

        /// <summary>Types the text into the field with that hint, as the keyboard does.</summary>
        public void Type(string hint, string text)
        {
            var input = Field(hint);
            StandInPlatform.Invoke(() =>
            {
                switch (input)
                {
                    case InputView entry: entry.Text = text; break;
                    default: throw new InvalidOperationException($"{hint} is a {input.GetType().Name}");
                }
            });
            Idle();
        }

        /// <summary>Picks the item shown with that text in the picker with that hint.</summary>
        public void Pick(string hint, string item) => Pick((Picker)Field(hint), item);

        public void Pick(Picker picker, string item)
        {
            StandInPlatform.Invoke(() =>
            {
                Assert.Contains(item, picker.Items);
                picker.SelectedIndex = picker.Items.IndexOf(item);
            });
            Idle();
        }

        /// <summary>Taps the button, the tappable text or the toolbar item with that text.</summary>
        public void Tap(string text)
        {
            StandInPlatform.Invoke(() =>
            {
                var item = Screen.ToolbarItems.FirstOrDefault(t => t.Text == text);
                if (item != null)
                {
                    ((IMenuItemController)item).Activate();
                    return;
                }
                var views = Descendants(Screen).ToList();
                var button = views.OfType<Button>().FirstOrDefault(b => b.Text == text);
                if (button != null)
                {
                    Assert.True(button.IsEnabled, $"{text} is not enabled");
                    ((IButtonController)button).SendClicked();
                    return;
                }
                Element label = views.OfType<Label>().First(l => l.Text == text);
                while (!(label is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                {
                    label = label.Parent;
                }
                ((View)label).GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped((View)label);
            });
            Idle();
        }

        /// <summary>Sets the switch shown beside / in the cell with that text.</summary>
        public void Toggle(string text, bool on)
        {
            StandInPlatform.Invoke(() =>
            {
                var views = Descendants(Screen).ToList();
                var cell = views.OfType<SwitchCell>().FirstOrDefault(c => c.Text == text);
                if (cell != null)
                {
                    cell.On = on;
                    return;
                }
                var label = views.OfType<Label>().First(l => l.Text == text);
                var row = ((IElementController)label.Parent).LogicalChildren;
                row.OfType<Xamarin.Forms.Switch>().First().IsToggled = on;
            });
            Idle();
        }

        /// <summary>The items of the list in view that is shown (the first visible ListView).</summary>
        public List<T> Items<T>()
        {
            return StandInPlatform.Invoke(() =>
            {
                var list = Descendants(Screen).OfType<ListView>().First(l => l.IsVisible);
                var items = list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
                if (list.IsGroupingEnabled)
                {
                    items = items.SelectMany(group => ((System.Collections.IEnumerable)group).Cast<object>());
                }
                return items.OfType<T>().ToList();
            });
        }

        /// <summary>Taps the row of the list in view that shows the item.</summary>
        public void Select<T>(Func<T, bool> which)
        {
            StandInPlatform.Invoke(() =>
            {
                var list = Descendants(Screen).OfType<ListView>().First(l => l.IsVisible);
                var items = list.ItemsSource.Cast<object>();
                if (list.IsGroupingEnabled)
                {
                    items = items.SelectMany(group => ((System.Collections.IEnumerable)group).Cast<object>());
                }
                list.SelectedItem = items.OfType<T>().First(which);
            });
            Idle();
        }

        /// <summary>Opens the menu entry, as a tap on its row does.</summary>
        public void Menu(string title)
        {
            StandInPlatform.Invoke(() =>
            {
                var menu = (FlyoutPage)Application.Current.MainPage;
                var list = Descendants(((NavigationPage)menu.Flyout).CurrentPage).OfType<ListView>().First();
                list.SelectedItem = list.ItemsSource.Cast<CustomMasterPageItem>().First(i => i.Title == title);
            });
            Idle();
        }

        /// <summary>Signs in on the login page.</summary>
        public void SignIn(string email, string password = "Passw0rd")
        {
            WaitFor<LoginPage>();
            Type("Email", email);
            Type("Password", password);
            Tap("Login");
        }

        /// <summary>Reads the server's data as the user with those credentials.</summary>
        public JToken Get(string path, string email, string password = "Passw0rd")
        {
            return JToken.Parse(Send(HttpMethod.Get, path, email, password).Content.ReadAsStringAsync().Result);
        }

        /// <summary>Calls the server as the user with those credentials, as another device would.</summary>
        public HttpResponseMessage Send(HttpMethod method, string path, string email, string password)
        {
            var request = new HttpRequestMessage(method, $"http://127.0.0.1:{port}/{path}");
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":" + password)));
            return http.SendAsync(request).Result;
        }

        public void Dispose()
        {
            if (App != null)
            {
                StandInPlatform.Invoke(() => Application.Current = null);
            }
            try
            {
                server.Kill();
                server.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            Assert.Equal(crashesBefore, StandInPlatform.UnhandledExceptions.Count);
        }
    }
}
