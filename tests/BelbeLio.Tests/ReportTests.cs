/*
 * Checks the post-game report flow through Driver. Open reaches a game's report from a segment of
 * the reports list, Scores fills the score entries, and Report reads back from the server what was
 * saved. One fact submits a pending report, checks the stored fields and custom values, and then
 * reopens the report read-only. The theory changes the seed's scores per match and checks either
 * the validation message or the stored result for each disposition.
 */
using System.Linq;
using BelbeLio.Models;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;
using static BelbeLio.Tests.AssignmentTests;

namespace BelbeLio.Tests
{
    public class ReportTests
    {
        const string Alex = "alex.morgan@example.com", Pw = "Referee1";

        /// <summary>
        /// Selecting the assignment with that game number in the given segment is what opens its
        /// report.
        /// </summary>
        static void Open(Driver d, string segment, int game)
        {
            d.Menu("Post Game Reports");
            d.WaitFor<PostGameReportsPage>();
            Segment(d, segment);
            d.Select<Assignment>(a => a.OrganizationGameNumber == game);
            d.WaitFor<EditPostGameReportPage>();
        }

        /// <summary>
        /// Values are separated by '|', one per match. A single value fills the field hinted "Home
        /// Score" or "Away Score"; several values fill the fields hinted "Home" or "Away" in page
        /// order. For example, "1|" sets the first field to 1 and leaves the second empty.
        /// </summary>
        static void Scores(Driver d, string hint, string scores)
        {
            var values = scores.Split('|');
            var inputs = d.Views().OfType<SfTextInputLayout>().Where(l => l.Hint == (values.Length == 1 ? hint + " Score" : hint)).ToList();
            StandInPlatform.Invoke(() =>
            {
                for (int i = 0; i < values.Length; i++)
                {
                    ((Entry)inputs[i].InputView).Text = values[i];
                }
            });
            d.Idle();
        }

        /// <summary>
        /// True only when the element and every visual ancestor up to the root are enabled;
        /// non-visual elements are passed over, and reaching null ends the walk as true.
        /// </summary>
        static bool Editable(Element e) => e == null || (!(e is VisualElement v) || v.IsEnabled) && Editable(e.Parent);

        static Newtonsoft.Json.Linq.JToken Report(Driver d, int game)
        {
            // First throws if the game is missing from the list, and an id of 0 means no report
            // has been saved for that game yet.
            var id = (int)d.Get("api/officials/10/game-reports", Alex, Pw).First(a => (int)a["OrganizationGameNumber"] == game)["PostGameReportId"];
            return id == 0 ? null : d.Get($"api/officials/10/game-reports/{id}", Alex, Pw);
        }

        // Job 9: pending and submitted lists, submit scores, disposition and custom fields, then view it read-only.
        [Fact]
        public void PendingReportIsSubmittedThenShownViewOnly()
        {
            using var d = new Driver();
            SignIn(d);
            d.Menu("Post Game Reports");
            d.WaitFor<PostGameReportsPage>();
            // Before anything is submitted, Pending holds 1001 and 1003 and Submitted holds 1002.
            Assert.Equal(new[] { 1001, 1003 }, Games(d));
            Segment(d, "Submitted");
            Assert.Equal(new[] { 1002 }, Games(d));

            Open(d, "Pending", 1001);
            d.Type("Home Score", "2");
            d.Type("Away Score", "1");
            d.Pick("Disposition", "Game Played");
            d.Pick(d.Find<Picker>(p => p.Title == "Weather Conditions"), "Rain");
            // The custom field switch and editor have no hint, so they are found by their
            // CustomField binding context.
            StandInPlatform.Invoke(() => d.Find<Switch>(s => s.BindingContext is CustomField).IsToggled = true);
            StandInPlatform.Invoke(() => d.Find<Editor>(e => e.BindingContext is CustomField).Text = "No cards");
            d.Type("Comments", "Fair play");
            d.Tap("Submit");
            Assert.Equal("Game Report Submitted: You have submitted the game report for Riverside Rapids vs Eastside United.", d.Answer());
            d.WaitFor<PostGameReportsPage>();
            // After submission, 1001 must have left the pending list.
            Assert.Equal(new[] { 1003 }, Games(d));

            var report = Report(d, 1001);
            Assert.Equal((2, 1, 2, true, true, "Fair play"), ((int)report["Result1Home"], (int)report["Result1Away"], (int)report["DispositionId"],
                (bool)report["Scored"], (bool)report["OfficialAttended"], (string)report["GameComments"]));
            // Custom field values are keyed by category 7 and the report's Id; the ?[] keeps a
            // field that has no value as null.
            var fields = d.Get($"api/organizations/1/custom-fields?categoryId=7&keyId={report["Id"]}", Alex, Pw)
                .ToDictionary(f => (string)f["CustomField"]["FieldName"], f => (string)f["CustomFieldValue"]?["ItemValue"]);
            Assert.Equal(("Rain", "True", "No cards"), (fields["Weather Conditions"], fields["Injuries Reported"], fields["Cautions and Send-offs"]));

            Open(d, "Submitted", 1001);
            // The submitted report is read-only: Submit is hidden, the score is not editable, and
            // the weather field shows as a label rather than a picker.
            Assert.False(StandInPlatform.Invoke(() => d.Find<Button>(b => b.Text == "Submit").IsVisible));
            Assert.Equal("Game Played", StandInPlatform.Invoke(() => (((Picker)d.Field("Disposition")).SelectedItem as Disposition)?.Description));
            Assert.False(StandInPlatform.Invoke(() => Editable(d.Field("Home Score"))));
            Assert.Equal(("2", "1"), StandInPlatform.Invoke(() => (((Entry)d.Field("Home Score")).Text, ((Entry)d.Field("Away Score")).Text)));
            Assert.Contains("Rain", StandInPlatform.Invoke(() => d.Views().OfType<Label>().Select(l => l.Text).ToList()));
            Assert.Empty(d.Views().OfType<Picker>().Where(p => p.Title == "Weather Conditions"));

            Open(d, "Pending", 1003);
            // The server is stopped by this step, so it has to come last.
            d.TapWithServerStopped("Submit");
        }

        // Scores are required and numeric for a played game only; other dispositions and non-scoring roles submit 0-0.
        [Theory]
        [InlineData(1001, 1, "Game Played", "", "1", "Home Team Score Required.")]
        [InlineData(1001, 1, "Game Played", "2a", "", "Home Team Score Must Be Numbers Only.\nAway Team Score Required.")]
        [InlineData(1001, 2, "Game Played", "1|", "0|3", "Home Team Scores Required.")]
        [InlineData(1001, 2, "Game Played", "1|2", "0|3", "2 True 1-0 2-3")]
        [InlineData(1001, 1, "Forfeit", "", "", "3 True 0-0 0-0")]
        [InlineData(1003, 1, null, "", "", "0 False 0-0 0-0")]
        public void SubmitChecksScoresForAPlayedGameOnly(int game, int scoresPerMatch, string disposition, string home, string away, string expected)
        {
            // The seed changes before the server starts, giving the first division one or two
            // scores per match; with two, Scores fills two entries per side.
            using var d = new Driver(seed => seed["Divisions"][0]["ScoresPerMatch"] = scoresPerMatch);
            SignIn(d);
            Open(d, "Pending", game);
            if (disposition != null)
            {
                d.Pick("Disposition", disposition);
                Scores(d, "Home", home);
                Scores(d, "Away", away);
            }
            d.Tap("Submit");
            var answer = d.Answer();
            var report = Report(d, game);
            // A refused submit must save nothing, so the report is null, and the validation text
            // follows a blank line after the alert's opening line.
            if (answer.StartsWith("Unable To Submit Report"))
            {
                Assert.EndsWith("\n\n" + expected, answer);
                Assert.Null(report);
            }
            else
            {
                Assert.StartsWith("Game Report Submitted", answer);
                // For example, home "1|2" and away "0|3" with Game Played must store "2 True 1-0
                // 2-3". Forfeit stores 3 with 0-0 results, and game 1003, where no disposition is
                // picked, stores "0 False".
                Assert.Equal(expected, $"{report["DispositionId"]} {report["Scored"]} {report["Result1Home"]}-{report["Result1Away"]} {report["Result2Home"]}-{report["Result2Away"]}");
            }
        }
    }
}
