/*
 * Covers the assignment list, assignment details, the officials shown on a game, status actions,
 * search and requests for one signed-in official. Shared helpers do the repeated steps. SignIn
 * lands on the assignments list, and Segment switches a segmented tab and waits. Games, Shown and
 * Visible read the screen through the main thread, and Mine reads official 10's assignment for a
 * game from the server. Org builds a seed edit that sets the organization's module mode and flags;
 * in mode M it also adds an associated organization with its own flags. Tests that need a changed
 * seed pass that edit to Driver.
 */
using System;
using System.Linq;
using System.Net.Http;
using BelbeLio.Models;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class AssignmentTests
    {
        const string Alex = "alex.morgan@example.com", Pw = "Referee1";

        /// <summary>
        /// Internal so the block tests can reuse it. It returns once the assignments list is
        /// showing.
        /// </summary>
        internal static void SignIn(Driver d)
        {
            d.Start();
            d.SignIn(Alex, Pw);
            d.WaitFor<AssignmentsPage>();
        }

        internal static void Segment(Driver d, string text)
        {
            // The control is chosen by whether its items include the text, so one helper serves
            // both list segments and detail segments. SelectedIndex is the text's position in
            // ItemsSource, and Idle waits for the work the change starts.
            var control = d.Find<SfSegmentedControl>(s => s.ItemsSource.Cast<string>().Contains(text));
            StandInPlatform.Invoke(() => control.SelectedIndex = control.ItemsSource.Cast<string>().ToList().IndexOf(text));
            d.Idle();
        }

        /// <summary>
        /// When no ListView is visible the result is empty, whatever items a hidden list still
        /// holds. Otherwise game numbers keep the list's order.
        /// </summary>
        internal static int[] Games(Driver d) => StandInPlatform.Invoke(() => d.Views().OfType<ListView>().Any(l => l.IsVisible))
            ? d.Items<Assignment>().Select(a => a.OrganizationGameNumber).ToArray() : new int[0];

        /// <summary>
        /// Joins the texts of visible labels with "|" so that tests can look for a phrase with
        /// Contains.
        /// </summary>
        static string Shown(Driver d) => StandInPlatform.Invoke(() => string.Join("|", d.Views().OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text)));

        /// <summary>
        /// Single throws when no button, or more than one, has this text. A mistyped label
        /// therefore fails the test instead of reading as hidden.
        /// </summary>
        static bool Visible(Driver d, string button) => StandInPlatform.Invoke(() => d.Views().OfType<Button>().Single(b => b.Text == button).IsVisible);

        /// <summary>
        /// Returns null when official 10 has no assignment for the game. Callers turn that into
        /// status 0 with "?? 0".
        /// </summary>
        static JToken Mine(Driver d, int game) => d.Get("api/officials/10/assignments", Alex, Pw).FirstOrDefault(a => (int)a["OrganizationGameNumber"] == game);

        /// <summary>
        /// Edits the seed's first organization: it sets the mode and merges the org object's
        /// properties over it. In mode M it also adds associated organization 3 under organization
        /// 1 with the ao properties, assigns it to the first official, and sets it on every
        /// location of organization 1.
        /// </summary>
        static Action<JObject> Org(string mode, object org, object ao) => seed =>
        {
            var o = (JObject)seed["Organizations"][0];
            o["OfficialsModuleMode"] = mode;
            o.Merge(JObject.FromObject(org));
            if (mode == "M")
            {
                var a = JObject.FromObject(ao);
                a["Id"] = 3;
                a["OrganizationId"] = 1;
                ((JArray)seed["AssociatedOrganizations"]).Add(a);
                // new JArray(3) is an array holding the single id 3, not an array of length 3.
                seed["Officials"][0]["AssociatedOrganizationIds"] = new JArray(3);
                foreach (var location in seed["Locations"].Where(l => (int)l["OrganizationId"] == 1))
                {
                    location["AssociatedOrganizationId"] = 3;
                }
            }
        };

        // Job 6: segments, pull to refresh after a server change, open an assignment.
        [Fact]
        public void ListShowsSegmentsRefreshesAndOpensAnAssignment()
        {
            using var d = new Driver();
            SignIn(d);
            // The default segment shows these four games in this order. Each later segment narrows
            // the list; for example, Upcoming keeps only 1010.
            Assert.Equal(new[] { 1002, 1003, 1001, 1010 }, Games(d));
            Segment(d, "Upcoming");
            Assert.Equal(new[] { 1010 }, Games(d));
            Segment(d, "Requested");
            Assert.Equal(new[] { 1019, 1012 }, Games(d));
            Segment(d, "Pending");
            Assert.Equal(new[] { 1011 }, Games(d));

            // Assignment 9 is confirmed on the server directly. The list's RefreshCommand is then
            // run on the main thread, as a pull to refresh would run it.
            Assert.True(d.Send(HttpMethod.Post, "api/officials/10/assignments/9/confirm", Alex, Pw).IsSuccessStatusCode);
            StandInPlatform.Invoke(() => d.Find<ListView>().RefreshCommand.Execute(null));
            d.Idle();
            // Game 1011 was the only pending one, so the Pending segment now shows its empty
            // message. 1011 joins 1010 under Confirmed.
            Assert.Contains("No Upcoming Pending Assignments", Shown(d));

            Segment(d, "Confirmed");
            Assert.Equal(new[] { 1010, 1011 }, Games(d));
            d.Select<Assignment>(a => a.OrganizationGameNumber == 1011);
            d.WaitFor<EditAssignmentPage>();
            Assert.Contains("Riverside Comets vs Hillsboro Hawks", Shown(d));
        }

        // Job 7: a confirmed assignment has no action buttons, lists its officials and opens its address in maps.
        [Fact]
        public void ConfirmedAssignmentShowsItsOfficialsAndOpensTheAddressInMaps()
        {
            using var d = new Driver();
            SignIn(d);
            d.Select<Assignment>(a => a.OrganizationGameNumber == 1010);
            d.WaitFor<EditAssignmentPage>();
            // A confirmed assignment hides all four action buttons. Visible throws, rather than
            // returning false, if any of them is missing from the page.
            Assert.All(new[] { "Accept", "Reject", "Delete", "Request" }, b => Assert.False(Visible(d, b)));
            Assert.Contains("Status", d.Items<ListItem>().Select(i => i.Label));

            Segment(d, "Officials");
            // OrderBy on a bool puts the signed-in official (false) first. Because OrderBy is
            // stable, the others keep their list order.
            Assert.Equal(new[] { "Alex Morgan", "Taylor Brooks", "Jordan Lee" }, d.Items<ListItem>().Select(o => o.Label).OrderBy(n => n != "Alex Morgan").ToArray());

            // Tapping the address asks first, and Answer("Yes") accepts. The opened maps URL
            // carries the address percent-encoded: spaces become %20 and commas %2C.
            d.Tap("1200 River Rd, Portland, OR 97201");
            Assert.Equal("Open Maps: Would you like to view this location in maps?", d.Answer("Yes"));
            Assert.Equal("http://maps.google.com/maps?q=1200%20River%20Rd%2C%20Portland%2C%20OR%2097201", StandInPlatform.OpenedUris.Last().OriginalString);
        }

        /// <summary>
        /// Recursive: an element counts as seen only if it and every VisualElement ancestor are
        /// visible. The null parent above the root ends the recursion with true, so a visible
        /// control inside a hidden layout is not seen.
        /// </summary>
        static bool Seen(Element e) => e == null || (!(e is VisualElement v) || v.IsVisible) && Seen(e.Parent);

        // Mode "S" uses the organization's officials flags, mode "M" the game's associated organization's.
        [Theory]
        [InlineData("S", true, false, false, true, "Assistant Referee")]
        [InlineData("S", false, true, true, true, null)]
        [InlineData("M", false, false, true, true, "Assistant Referee\ntaylor.brooks@example.com\ntbrooks.home@example.com\n(503)555-0130")]
        [InlineData("M", true, true, false, true, null)]
        public void OfficialsShowByTheFlagsOfTheMode(string mode, bool orgShow, bool orgContact, bool aoShow, bool aoContact, string taylor)
        {
            // The org flags go on organization 1 and the ao flags on the added associated
            // organization. In mode S, Org ignores the ao object.
            using var d = new Driver(Org(mode, new { ShowOfficialsAssigned = orgShow, ShowOfficialsContactInfo = orgContact },
                new { ShowOfficialsAssigned = aoShow, ShowOfficialsContactInfo = aoContact }));
            SignIn(d);
            d.Select<Assignment>(a => a.OrganizationGameNumber == 1010);
            d.WaitFor<EditAssignmentPage>();
            var segments = d.Find<SfSegmentedControl>(s => s.ItemsSource.Cast<string>().Contains("Officials"));
            // With Show off, the Officials segment is not seen at all. In mode M the associated
            // organization's flags decide even when the organization's own flags are on. With
            // contact info allowed, the row value adds emails and a phone number after the role,
            // separated by newlines.
            Assert.Equal(taylor != null, StandInPlatform.Invoke(() => Seen(segments)));
            if (taylor != null)
            {
                Segment(d, "Officials");
                Assert.Equal(taylor, d.Items<ListItem>().Single(o => o.Label == "Taylor Brooks").Value);
            }
        }

        // Accept, reject and delete change the status on the server only when confirmed.
        [Theory]
        [InlineData("Pending", 1011, "Accept", null, "Assignment Confirmed", 3)]
        [InlineData("Pending", 1011, "Reject", "Reject", "Rejection Confirmed", 4)]
        [InlineData("Pending", 1011, "Reject", "Cancel", null, 1)]
        [InlineData("Requested", 1012, "Delete", "Delete", "Deletion Confirmed", 0)]
        [InlineData("Requested", 1012, "Delete", "Cancel", null, 2)]
        public void ActionsChangeTheStatusOnTheServer(string segment, int game, string button, string ask, string done, int status)
        {
            using var d = new Driver();
            SignIn(d);
            Segment(d, segment);
            d.Select<Assignment>(a => a.OrganizationGameNumber == game);
            d.WaitFor<EditAssignmentPage>();
            // Accept has no question (ask is null). Reject and Delete first show a question,
            // answered with ask; "Cancel" stops before anything is sent.
            Assert.True(Visible(d, button));
            d.Tap(button);
            if (ask != null)
            {
                d.Answer(ask);
            }
            if (done != null)
            {
                Assert.StartsWith(done + ": ", d.Answer());
                d.WaitFor<AssignmentsPage>();
                // After a confirmed action the app returns to the list, and the game is gone from
                // the segment it was in.
                Assert.DoesNotContain(game, Games(d));
            }
            // Expected statuses: Accept gives 3 and a confirmed Reject gives 4. A cancelled Reject
            // or Delete leaves the starting 1 or 2. A confirmed Delete removes the row, so Mine
            // returns null and status 0 follows.
            Assert.Equal(status, (int?)Mine(d, game)?["AssignmentStatusId"] ?? 0);
        }

        /// <summary>
        /// Expects the search results page, opens the game, presses Request and returns the alert
        /// text for the caller to check.
        /// </summary>
        internal static string Request(Driver d, int game)
        {
            d.WaitFor<RequestedAssignmentsPage>();
            d.Select<Assignment>(a => a.OrganizationGameNumber == game);
            d.WaitFor<EditAssignmentPage>();
            d.Tap("Request");
            return d.Answer();
        }

        // Job 8: filtered search, results, open one and request it.
        [Fact]
        public void SearchWithFiltersListsGamesAndRequestsOne()
        {
            using var d = new Driver();
            SignIn(d);
            d.Menu("Request");
            d.WaitFor<RequestsPage>();
            // The date switch is turned on before the DatePicker is set, six days ahead, directly
            // on the main thread.
            d.Toggle("Narrow By Game Date?", true);
            StandInPlatform.Invoke(() => ((DatePicker)d.Field("Game Date*")).Date = DateTime.Today.AddDays(6));
            d.Pick("Role", "Referee - Neutral");
            d.Pick("Level of Play", "Youth Recreational");
            d.Pick("Unavailable *", "Hide");
            d.Tap("Search");
            d.WaitFor<RequestedAssignmentsPage>();
            // Only 1013 and 1018 match the date, role and level together with the hide-unavailable
            // choice.
            Assert.Equal(new[] { 1013, 1018 }, Games(d));

            Assert.StartsWith("Assignment Requested: ", Request(d, 1018));
            d.WaitFor<RequestedAssignmentsPage>();
            // The requested game drops out of the results. On the server it now has status 2 and
            // role 1, the role picked above.
            Assert.Equal(new[] { 1013 }, Games(d));
            Assert.Equal(2, (int)Mine(d, 1018)["AssignmentStatusId"]);
            Assert.Equal(1, (int)Mine(d, 1018)["OfficialRoleId"]);

            d.Select<Assignment>(a => a.OrganizationGameNumber == 1013);
            d.WaitFor<EditAssignmentPage>();
            // The request fails with the server stopped. The Request button must be enabled again
            // afterwards.
            d.TapWithServerStopped("Request");
            Assert.True(StandInPlatform.Invoke(() => d.Find<Button>(b => b.Text == "Request").IsEnabled));
        }

        // Daily request limit and auto-confirm: the organization's in mode "S", the associated organization's in mode "M".
        [Theory]
        [InlineData("S", 2, false, 0, false, 2)]
        [InlineData("S", 1, false, 0, false, 0)]
        [InlineData("S", 0, true, 0, false, 3)]
        [InlineData("M", 0, true, 1, true, 0)]
        [InlineData("M", 2, false, 2, true, 3)]
        [InlineData("M", 1, true, 0, false, 2)]
        public void RequestFollowsTheDailyLimitAndAutoConfirmOfTheMode(string mode, int orgMax, bool orgAuto, int aoMax, bool aoAuto, int status)
        {
            // A limit of 0 never refuses, limit 1 refuses, and limit 2 allows. In mode S only the
            // org values count, so the second row is refused. In mode M only the ao values count:
            // row four is refused at ao limit 1, and row six passes despite org limit 1.
            // Auto-confirm turns a successful request into status 3 instead of 2.
            using var d = new Driver(Org(mode, new { MaxRequestsPerDay = orgMax, AutoConfirmRequest = orgAuto }, new { MaxRequestsPerDay = aoMax, AutoConfirmRequest = aoAuto }));
            SignIn(d);
            d.Menu("Request");
            d.WaitFor<RequestsPage>();
            d.Tap("Search");
            var answer = Request(d, 1013);
            // A refused request leaves no row, so status 0 selects the refusal message.
            Assert.StartsWith(status == 0 ? "Assignment Request Failed: Your request was not successful. You have reached your maximum games" : "Assignment Requested: ", answer);
            Assert.Equal(status, (int?)Mine(d, 1013)?["AssignmentStatusId"] ?? 0);
        }
    }
}
