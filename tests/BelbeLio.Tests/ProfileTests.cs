using System;
using System.Collections.Generic;
using System.Linq;
using BelbeLio.Helpers;
using BelbeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Credentials of a seeded official; the API paths below read official 10 as this user,
        /// using Basic auth.
        /// </summary>
        const string Alex = "alex.morgan@example.com", Pw = "Referee1";

        /// <summary>
        /// Start must run before SignIn, because SignIn waits for the LoginPage that Start brings
        /// up.
        /// </summary>
        static void SignIn(Driver d, string email, string password)
        {
            d.Start();
            d.SignIn(email, password);
        }

        /// <summary>
        /// Flattens the visible list into "Label: Value" strings, so a multi-line value keeps its
        /// newline, as the secondary phone and address rows checked below do.
        /// </summary>
        static List<string> Rows(Driver d) => d.Items<ListItem>().Select(i => i.Label + ": " + i.Value).ToList();

        [Fact]
        public void ProfileEditSavesPhonePickersAndCustomField()
        {
            using (var d = new Driver())
            {
                SignIn(d, Alex, Pw);
                d.WaitFor<AssignmentsPage>();
                d.Menu("Profile");
                d.WaitFor<ProfilePage>();
                d.Find<Label>(l => l.Text == "Alex Morgan");
                Assert.Contains("Primary Phone: (503)555-0110 (Cell)", Rows(d));
                d.Tap("Edit");
                d.WaitFor<EditProfilePage>();
                // Field returns the input view inside the layout with that hint; here it is a
                // Picker whose SelectedItem is the seeded state.
                Assert.Equal("OR", StandInPlatform.Invoke(() => ((Picker)d.Field("State")).SelectedItem));
                // The edit page shows the phone with dashes, while the profile page shows the area
                // code in parentheses.
                Assert.Equal("503-555-0110", StandInPlatform.Invoke(() => ((Entry)d.Field("Phone Number")).Text));
                // Nine digits, one short of a full phone number, so Update is refused with the
                // alert checked next and the edit page stays open.
                d.Type("Phone Number", "971555019");
                d.Pick("Phone Type", "Home");
                d.Tap("Update");
                // Answer joins title and message with ": ", so the message itself begins with a
                // newline.
                Assert.Equal("Unable To Update Profile: \nPrimary Phone Invalid (Be sure to include area code and use only digits).", d.Answer());
                d.Type("Phone Number", "9715550199");
                d.Pick("State", "WA");
                // The certification picker has no hint, so it is found by its Title; the value
                // picked here is checked below as a custom field value on the server.
                d.Pick(d.Find<Picker>(p => p.Title == "Certification Level *"), "State");
                d.Tap("Update");
                d.WaitFor<ProfilePage>();
                // Skip(2) passes the first two rows; the next three must come in this order, with
                // the primary phone now Home and the address carrying the new state.
                Assert.Equal(new[] { "Primary Phone: (971)555-0199 (Home)", "Secondary Phone: (503)555-0111\n ext. 12 (Work)", "Address: 412 Alder St\nPortland, WA 97205" },
                    Rows(d).Skip(2).Take(3));
                var official = d.Get("api/officials/10", Alex, Pw);
                // The server keeps the area code and the number apart; the type picked as Home
                // must be stored as 2.
                Assert.Equal(("971", "555-0199", 2), ((string)official["PhoneAreaCode"], (string)official["PhoneNumber"], (int)official["PhoneTypeId"]));
                // The custom field is looked up by category 6 with key 10, the official's id, and
                // its first entry must hold the certification level picked above.
                Assert.Equal("State", (string)d.Get("api/organizations/1/custom-fields?categoryId=6&keyId=10", Alex, Pw)[0]["CustomFieldValue"]["ItemValue"]);

                d.Tap("Edit");
                d.WaitFor<EditProfilePage>();
                // This kills the server, so it has to be the last step; TapWithServerStopped
                // itself asserts the Service Error alert and that no busy indicator is left
                // running.
                d.TapWithServerStopped("Update");
            }
        }

        [Fact]
        public void SettingsSwitchesAndChangeProfileToAnotherOrganization()
        {
            using (var d = new Driver())
            {
                // This user has profiles in more than one organization, so sign-in stops at the
                // organization picker before the assignments appear.
                SignIn(d, "jordan.lee@example.com", "Referee2");
                d.WaitFor<LoginSelectOrgPage>();
                d.Select<Organization>(o => o.OrganizationId == 1);
                d.WaitFor<AssignmentsPage>();
                d.Menu("Profile");
                d.WaitFor<ProfilePage>();
                d.Tap("Change Profile");
                d.WaitFor<SettingsPage>();
                d.Toggle("New Assignment", true);
                // Turning New Assignment on while notifications are off does not stick; once
                // Notifications Enabled is on, it reads on while Request Processed stays off.
                Assert.False(Switch(d, "New Assignment"));
                d.Toggle("Notifications Enabled", true);
                Assert.True(Switch(d, "New Assignment"));
                Assert.False(Switch(d, "Request Processed"));

                d.Tap("Change Profile");
                d.WaitFor<SettingsSelectOrgPage>();
                d.Select<Organization>(o => o.OrganizationId == 2);
                d.WaitFor<SettingsSelectProfilePage>();
                // Going back and picking organization 2 again checks that the profile picker can
                // be reached a second time after a back step.
                d.Back();
                d.WaitFor<SettingsSelectOrgPage>();
                d.Select<Organization>(o => o.OrganizationId == 2);
                d.WaitFor<SettingsSelectProfilePage>();
                Assert.Equal(new[] { "Metro North Schools", "Metro South Recreation" }, d.Items<Official>().Select(o => o.OrganizationName));
                d.Select<Official>(o => o.Id == 23);
                Assert.Equal("Profile Change Success: You are now signed in as Jordan Lee.", d.Answer());
                d.WaitFor<AssignmentsPage>();
                // The game numbers are sorted before comparing, so only the set shown for profile
                // 23 matters, not the list order.
                Assert.Equal(new[] { 2002, 2015 }, d.Items<Assignment>().Select(a => a.OrganizationGameNumber).OrderBy(n => n));
            }
        }

        [Fact]
        public void ChangeProfileInOneOrganizationOpensTheProfilePicker()
        {
            using (var d = new Driver())
            {
                SignIn(d, "sam.rivera@example.com", "Referee3");
                // With profiles in one organization only, sign-in goes straight to the profile
                // picker; Change Profile in settings later skips the organization picker too.
                d.WaitFor<LoginSelectProfilePage>();
                d.Select<Official>(o => o.Id == 20);
                d.WaitFor<AssignmentsPage>();
                d.Menu("Profile");
                d.WaitFor<ProfilePage>();
                d.Tap("Change Profile");
                d.WaitFor<SettingsPage>();
                d.Tap("Change Profile");
                d.WaitFor<SettingsSelectProfilePage>();
                d.Select<Official>(o => o.Id == 21);
                Assert.Equal("Profile Change Success: You are now signed in as Sam Rivera.", d.Answer());
                d.WaitFor<AssignmentsPage>();
                Assert.Equal(new[] { 2002 }, d.Items<Assignment>().Select(a => a.OrganizationGameNumber));
            }
        }

        [Fact]
        public void HelpOpensLinksAndShowsVersionApiAndEmail()
        {
            using (var d = new Driver())
            {
                SignIn(d, Alex, Pw);
                d.WaitFor<AssignmentsPage>();
                d.Menu("Help");
                d.WaitFor<HelpPage>();
                var table = d.Find<TableView>();
                // Records the count first, so that only the URIs opened by the three selections
                // below are compared.
                var opened = StandInPlatform.OpenedUris.Count;
                foreach (var link in new[] { "Knowledge Base", "System Status", "Contact Support" })
                {
                    // Selection goes through the table model's RowSelected, as a tap on a cell
                    // does, and each cell must open its own link in order.
                    StandInPlatform.Invoke(() => ((ITableViewController)table).Model.RowSelected(d.Find<TextCell>(c => c.Text == link)));
                }
                Assert.Equal(new[] { "http://go.lanvolin.com/knowledgebase", "http://go.lanvolin.com/status", "http://go.lanvolin.com/support" },
                    StandInPlatform.OpenedUris.Skip(opened).Select(u => u.ToString()));
                string Detail(string text) => StandInPlatform.Invoke(() => d.Find<TextCell>(c => c.Text == text).Detail);
                // Dotted numbers with at least two parts: "1.2" and "1.2.3" match, while a bare
                // "1" does not.
                Assert.Matches(@"^\d+(\.\d+)+$", Detail("Version"));
                // The API row must show the address that the static Driver constructor set.
                Assert.Equal(Environment.GetEnvironmentVariable("LANVOLIN_API_URL"), Detail("API"));
                Assert.Equal(Alex, Detail("Logged In As"));
            }
        }

        /// <summary>The ten digits EditProfilePageModel splits, read back and shown as Official formats them.</summary>
        [Theory]
        [InlineData("5035550110", "", 4, "(503)555-0110 (Cell)")]
        [InlineData("5035550111", "12", 3, "(503)555-0111\n ext. 12 (Work)")]
        [InlineData("2065550150", null, 9, "(206)555-0150")]
        public void PhoneDigitsSplitAndFormat(string digits, string ext, int type, string shown)
        {
            // The primary and secondary phone get the same digits, extension and type, so each row
            // checks both sets of methods alike.
            var o = new Official
            {
                PhoneAreaCode = CommonHelper.GetPhoneAreaCode(digits), PhoneNumber = CommonHelper.GetPhoneNumber(digits), PhoneExtension = ext, PhoneTypeId = type,
                SecondaryPhoneAreaCode = CommonHelper.GetPhoneAreaCode(digits), SecondaryPhoneNumber = CommonHelper.GetPhoneNumber(digits), SecondaryPhoneExtension = ext, SecondaryPhoneTypeId = type,
            };
            // The raw methods must give back the ten digits unchanged, for example "5035550110"
            // for the first row.
            Assert.Equal((digits, digits), (o.PhoneUnformattedRaw(), o.SecondaryPhoneUnformattedRaw()));
            // Type 4 shows as Cell and 3 as Work. An extension of "12" adds a new line with " ext.
            // 12", while an empty or null extension adds nothing. Type 9 shows no type label.
            Assert.Equal((shown, shown), (o.PhoneFormattedComplete(), o.SecondaryPhoneFormattedComplete()));
            var noAreaCode = new Official { PhoneNumber = "555-0110", SecondaryPhoneNumber = "555-0111" };
            // Without an area code, both formatted phones come back empty even though a number is
            // set.
            Assert.Equal(("", ""), (noAreaCode.PhoneFormattedComplete(), noAreaCode.SecondaryPhoneFormattedComplete()));
        }

        /// <summary>
        /// Reads the switch cell's state on the UI thread through StandInPlatform.Invoke, as every
        /// view read in these tests does.
        /// </summary>
        static bool Switch(Driver d, string text) => StandInPlatform.Invoke(() => d.Find<SwitchCell>(c => c.Text == text).On);
    }
}
