/*
 * Exercises availability blocks and location blocks for one signed-in official. Availability
 * blocks are time windows on one day or recurring on chosen weekdays. The tests cover listing,
 * adding, editing, deleting, refusing bad input, and the display text the OfficialAvailability
 * model builds. Open signs in through AssignmentTests.SignIn and then picks a menu entry. Set
 * writes a time or date picker on the main thread and waits for idle. Server reads official 10's
 * blocks from the API, so saved data is checked apart from the screen.
 */
using System;
using System.Linq;
using BelbeLio.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class BlockTests
    {
        const string Alex = "alex.morgan@example.com", Pw = "Referee1";

        static void Open(Driver d, string menu)
        {
            AssignmentTests.SignIn(d);
            d.Menu(menu);
        }

        /// <summary>
        /// The value type follows the control: a TimePicker takes a TimeSpan, and any other field
        /// is cast to DatePicker and takes a DateTime. A mismatched field or value throws
        /// InvalidCastException on the main thread, which Invoke rethrows here. Idle waits for the
        /// work the change starts.
        /// </summary>
        static void Set(Driver d, string hint, object value)
        {
            var input = d.Field(hint);
            StandInPlatform.Invoke(() =>
            {
                if (input is TimePicker t) t.Time = (TimeSpan)value;
                else ((DatePicker)input).Date = (DateTime)value;
            });
            d.Idle();
        }

        /// <summary>
        /// The result is cast to JArray, so the endpoint must answer with a list.
        /// </summary>
        static JArray Server(Driver d, string what) => (JArray)d.Get("api/officials/10/" + what, Alex, Pw);

        [Fact]
        public void AvailabilityBlocksListAndAddOneDayAndRecurring()
        {
            using (var d = new Driver())
            {
                Open(d, "Availability Blocks");
                d.WaitFor<AvailabilityBlocksPage>();
                // The seed holds blocks 2 and 1, listed in this order.
                Assert.Equal(new[] { 2, 1 }, d.Items<OfficialAvailability>().Select(b => b.Id));

                d.Tap("Add");
                d.WaitFor<AddAvailabilityBlockPage>();
                Set(d, "Start Time*", new TimeSpan(12, 0, 0));
                Set(d, "End Time*", new TimeSpan(14, 0, 0));
                Set(d, "Date*", DateTime.Today.AddDays(3));
                d.Tap("Add");
                Assert.Equal("Block Saved: Availability block added.", d.Answer());
                d.WaitFor<AvailabilityBlocksPage>();
                // The new one-day block lands second in the list. Its start and end date are the
                // same day, and its times show in 12-hour form.
                var oneDay = d.Items<OfficialAvailability>()[1];
                Assert.Equal(("N", DateTime.Today.AddDays(3), DateTime.Today.AddDays(3), "12:00 PM - 2:00 PM"),
                    (oneDay.RecurringFlag, oneDay.StartDate, oneDay.EndDate, oneDay.TimeDescription));

                d.Tap("Add");
                d.WaitFor<AddAvailabilityBlockPage>();
                Set(d, "Start Time*", new TimeSpan(18, 0, 0));
                Set(d, "End Time*", new TimeSpan(21, 0, 0));
                // A recurring block takes Start Date and End Date and weekday switches in place of
                // the single Date field.
                d.Toggle("Is Recurring? *", true);
                Set(d, "Start Date*", DateTime.Today.AddDays(1));
                Set(d, "End Date*", DateTime.Today.AddDays(30));
                d.Toggle("Monday", true);
                d.Toggle("Friday", true);
                // Surrounding spaces are trimmed before saving: the block is found by the comment
                // without them.
                d.Type("Comments", "  League night  ");
                d.Tap("Add");
                Assert.Equal("Block Saved: Availability block added.", d.Answer());
                d.WaitFor<AvailabilityBlocksPage>();
                var recurring = d.Items<OfficialAvailability>().Single(b => b.Comments == "League night");
                Assert.Equal(("Mo, Fr", "6:00 PM - 9:00 PM"), (recurring.DaysDescription, recurring.TimeDescription));
                // RecurringDays is stored as seven flags starting on Sunday, so Monday and Friday
                // are indices 1 and 5.
                Assert.Equal(new[] { false, true, false, false, false, true, false },
                    Server(d, "availability-blocks").Single(b => (int)b["Id"] == recurring.Id)["RecurringDays"].ToObject<bool[]>());

                d.Tap("Add");
                d.WaitFor<AddAvailabilityBlockPage>();
                // The third add changes only End Time and is sent with the server stopped, which
                // takes the failed-save path.
                Set(d, "End Time*", new TimeSpan(23, 0, 0));
                d.TapWithServerStopped("Add");
            }
        }

        [Fact]
        public void AvailabilityBlockEditAndDelete()
        {
            using (var d = new Driver())
            {
                Open(d, "Availability Blocks");
                d.WaitFor<AvailabilityBlocksPage>();
                // Only Tuesday and Saturday are toggled, so Thursday was already set. Together
                // with the 6:00 AM start, this gives "Th, Sa" and "6:00 AM - 9:00 AM".
                d.Select<OfficialAvailability>(b => b.Id == 2);
                d.WaitFor<EditAvailabilityBlockPage>();
                d.Toggle("Tuesday", false);
                d.Toggle("Saturday", true);
                Set(d, "End Time*", new TimeSpan(9, 0, 0));
                d.Tap("Update");
                Assert.Equal("Block Updated: Availability block updated.", d.Answer());
                d.WaitFor<AvailabilityBlocksPage>();
                var edited = d.Items<OfficialAvailability>()[0];
                Assert.Equal(("Th, Sa", "6:00 AM - 9:00 AM"), (edited.DaysDescription, edited.TimeDescription));

                d.Select<OfficialAvailability>(b => b.Id == 1);
                d.WaitFor<EditAvailabilityBlockPage>();
                d.Tap("Delete");
                // Delete asks first. Answer("Delete") confirms, and the done alert follows.
                Assert.StartsWith("Confirm Availability Block Deletion", d.Answer("Delete"));
                Assert.StartsWith("Availability Block Deleted", d.Answer());
                d.WaitFor<AvailabilityBlocksPage>();
                // The deletion is checked both in the list and on the server, where only block 2
                // remains.
                Assert.Equal(new[] { 2 }, d.Items<OfficialAvailability>().Select(b => b.Id));
                Assert.Equal(new[] { 2 }, Server(d, "availability-blocks").Select(b => (int)b["Id"]));
            }
        }

        [Fact]
        public void LocationBlocksListAddViewAndDelete()
        {
            using (var d = new Driver())
            {
                Open(d, "Location Blocks");
                d.WaitFor<LocationBlocksPage>();
                // The seeded block is the only row, shown by its location description.
                Assert.Equal(new[] { "Oak Grove School" }, d.Items<OfficialLocationAvailability>().Select(b => b.LocationDescription));

                d.Tap("Add");
                d.WaitFor<AddLocationBlockPage>();
                var picker = (Picker)d.Field("Location");
                // A location that is already blocked is left out of the picker.
                Assert.DoesNotContain("Oak Grove School", StandInPlatform.Invoke(() => picker.Items.ToList()));
                d.Pick(picker, "Riverside Park - Field 2");
                d.Tap("Block Location");
                Assert.Equal("Location Blocked: You have blocked the location Riverside Park - Field 2.", d.Answer());
                d.WaitFor<LocationBlocksPage>();
                // The server lists the seeded location 3 before the new location 2.
                Assert.Equal(new[] { 3, 2 }, Server(d, "location-blocks").Select(b => (int)b["LocationId"]));

                d.Select<OfficialLocationAvailability>(b => b.LocationId == 2);
                d.WaitFor<EditLocationBlockPage>();
                // The detail page splits the picked item into a location row and a field row.
                Assert.Equal(new[] { "Location: Riverside Park", "Field: Field 2" }, d.Items<ListItem>().Select(i => i.Label + ": " + i.Value));
                d.Tap("Delete Block");
                Assert.StartsWith("Confirm Location Block Deletion", d.Answer("Delete"));
                Assert.Equal("Location Block Deleted: You deleted the block for Riverside Park - Field 2.", d.Answer());
                d.WaitFor<LocationBlocksPage>();
                // One block is left on screen, and on the server only location 3 remains.
                Assert.Single(d.Items<OfficialLocationAvailability>());
                Assert.Equal(new[] { 3 }, Server(d, "location-blocks").Select(b => (int)b["LocationId"]));

                d.Tap("Add");
                d.WaitFor<AddLocationBlockPage>();
                d.Pick("Location", "Riverside Park - Field 2");
                // The last add is sent with the server stopped, which takes the failed-save path
                // for location blocks.
                d.TapWithServerStopped("Block Location");
            }
        }

        /// <summary>The three block forms refuse bad input with an alert and send nothing.</summary>
        [Fact]
        public void BlockFormsRejectBadInput()
        {
            using (var d = new Driver())
            {
                Open(d, "Availability Blocks");
                d.WaitFor<AvailabilityBlocksPage>();
                d.Select<OfficialAvailability>(b => b.Id == 2);
                d.WaitFor<EditAvailabilityBlockPage>();
                // Setting End Date to today and Start Time to 8:30 breaks both the time rule and
                // the date rule. With two failures the alert uses the plural "fields are" wording
                // and lists every failing rule.
                Set(d, "End Date*", DateTime.Today);
                Set(d, "Start Time*", new TimeSpan(8, 30, 0));
                d.Tap("Update");
                Assert.Equal("Unable To Save Block: The following fields are either incomplete or invalid:\n\nThe Start Time cannot be greater or equal to the End Time.\nThe Start Date cannot be greater or equal to the End Date.", d.Answer());

                d.Menu("Location Blocks");
                d.Tap("Add");
                d.WaitFor<AddLocationBlockPage>();
                // Pressing Block Location with nothing picked is refused by the form.
                d.Tap("Block Location");
                Assert.Equal("Location Not Blocked: Please select a location to block.", d.Answer());

                d.Menu("Availability Blocks");
                d.Tap("Add");
                d.WaitFor<AddAvailabilityBlockPage>();
                Set(d, "Start Time*", new TimeSpan(9, 0, 0));
                Set(d, "End Time*", new TimeSpan(9, 0, 0));
                d.Tap("Add");
                // Equal times are refused, so the start time must be strictly before the end time.
                // With a single failure the wording is "field is".
                Assert.Equal("Unable To Save Block: The following field is either incomplete or invalid:\n\nThe Start Time cannot be greater or equal to the End Time.", d.Answer());
                Set(d, "End Time*", new TimeSpan(10, 0, 0));
                // Turning on Recurring with the default dates and no weekday adds two failures:
                // the dates do not form a range, and no day is set.
                d.Toggle("Is Recurring? *", true);
                d.Tap("Add");
                Assert.Equal("Unable To Save Block: The following fields are either incomplete or invalid:\n\nThe Start Date cannot be greater or equal to the End Date."
                    + "\nAt least one Day must be selected if a Recurring time has been selected.", d.Answer());
                // The server still holds two availability blocks and one location block, so none
                // of the refused forms sent anything.
                Assert.Equal(2, Server(d, "availability-blocks").Count);
                Assert.Single(Server(d, "location-blocks"));
            }
        }

        /// <summary>
        /// A pure model test that runs without the app. For a one-day block ("N") the day text is
        /// the weekday of StartDate whatever the flags say, and only one date shows. A recurring
        /// block lists its flagged days in Sunday-first order and shows start - end.
        /// </summary>
        [Theory]
        [InlineData("N", "0100000", 0, "Family reunion", "Sa", "1/4/25", "Family reunion")]
        [InlineData("Y", "1000001", 30, "Away at a tournament; back for the late games only", "Su, Sa", "1/4/25 - 2/3/25", "Away at a tournament; back for the late games only")]
        [InlineData("Y", "0101010", 365, "Weekend mornings are for coaching my daughter's team this season", "Mo, We, Fr", "1/4/25 - 1/4/26", "Weekend mornings are for  ...")]
        public void OfficialAvailabilityDescriptions(string recurring, string days, int length, string comments, string daysText, string dates, string trimmed)
        {
            // Each character of days is one weekday flag, with "1" meaning set.
            var block = new OfficialAvailability
            {
                RecurringFlag = recurring,
                RecurringDays = days.Select(c => c == '1').ToList(),
                StartDate = new DateTime(2025, 1, 4, 18, 0, 0),
                EndDate = new DateTime(2025, 1, 4).AddDays(length),
                StartTime = new DateTime(2025, 1, 1, 7, 5, 0),
                EndTime = new DateTime(2025, 1, 1, 13, 30, 0),
                Comments = comments,
            };
            Assert.Equal(daysText, block.DaysDescription);
            Assert.Equal(dates, block.DatesDescription);
            // The time text comes only from the time of day in StartTime and EndTime, in 12-hour
            // form. The 18:00 on StartDate never shows.
            Assert.Equal("7:05 AM - 1:30 PM", block.TimeDescription);
            // The 50-character comment stays whole. The 64-character one becomes its first 25
            // characters, trailing space included, followed by " ...".
            Assert.Equal(trimmed, block.CommentsTrimmed);
        }
    }
}
