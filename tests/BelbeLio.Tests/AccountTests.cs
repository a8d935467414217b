/*
 * Drives the sign-in, profile and organization choice, self-registration, forgot-password and
 * new-account screens end to end. Each test makes its own Driver in a using block and calls Start
 * before anything else. It then acts by visible labels (Type, Tap, Pick, Select) and waits on the
 * page type that should follow. Alerts are read with Answer, whose text has the form "title:
 * message". Where data is written, it is read back through Get against the server's API with the
 * account's own credentials, so checks do not rest on the screen alone.
 */
using System.Linq;
using BelbeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// One organization with two official profiles: the profile page lists both, and picking
        /// one shows only that profile's assignments.
        /// </summary>
        [Fact]
        public void SeveralProfilesInOneOrganizationPickOne()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("sam.rivera@example.com", "Referee3");
                driver.WaitFor<LoginSelectProfilePage>();
                // Assert.Equal compares sequences, so the two organization names must appear in
                // exactly this order. The Select that follows matches on the same name.
                Assert.Equal(new[] { "Metro North Schools", "Metro South Recreation" }, driver.Items<Official>().Select(o => o.OrganizationName));
                driver.Select<Official>(o => o.OrganizationName == "Metro South Recreation");
                driver.WaitFor<AssignmentsPage>();
                // Only the chosen profile's assignments load. Here that is the single id 22, so
                // any assignment from the other profile would fail this check.
                Assert.Equal(new[] { 22 }, driver.Items<Assignment>().Select(a => a.Id));
            }
        }

        /// <summary>
        /// With profiles in more than one organization, the organization page comes first. The
        /// profile page that follows is scoped to the chosen organization, here organization 2,
        /// which has profile 23.
        /// </summary>
        [Fact]
        public void SeveralOrganizationsPickOneThenAProfile()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("jordan.lee@example.com", "Referee2");
                driver.WaitFor<LoginSelectOrgPage>();
                Assert.Equal(new[] { "Riverside Youth Soccer League", "Metro Basketball Association" }, driver.Items<Organization>().Select(o => o.OrganizationName));
                driver.Select<Organization>(o => o.OrganizationId == 2);
                driver.WaitFor<LoginSelectProfilePage>();
                driver.Select<Official>(o => o.Id == 23);
                driver.WaitFor<AssignmentsPage>();
                // The ids are sorted before comparing because only the set, 23 and 29, is checked
                // and not the list order.
                Assert.Equal(new[] { 23, 29 }, driver.Items<Assignment>().Select(a => a.Id).OrderBy(i => i));
            }
        }

        /// <summary>
        /// Rows cover a wrong password, an unknown email, an empty password, an empty email, and an
        /// existing account that is not active. The first four all expect the same message.
        /// </summary>
        [Theory]
        [InlineData("alex.morgan@example.com", "Referee9", "Login failed: Invalid email or password.")]
        [InlineData("nobody@example.com", "Referee1", "Login failed: Invalid email or password.")]
        [InlineData("alex.morgan@example.com", "", "Login failed: Invalid email or password.")]
        [InlineData("", "Referee1", "Login failed: Invalid email or password.")]
        [InlineData("pat.quinn@example.com", "Referee5", "Login failed: Account not active.")]
        public void RefusedSignInsStayOnLogin(string email, string password, string alert)
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn(email, password);
                Assert.Equal(alert, driver.Answer());
                // The screen stays LoginPage after the alert. The page Restart returns must also
                // be LoginPage, so a refused sign-in does not carry over into the next launch.
                Assert.IsType<LoginPage>(driver.Screen);
                Assert.IsType<LoginPage>(driver.Restart());
            }
        }

        /// <summary>Jobs 2 and 5: no organization -> alert, code page; RIVERSIDE -> form with custom fields -> menu.</summary>
        [Fact]
        public void NoOrganizationSelfRegistersByCode()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("casey.nguyen@example.com", "Welcome4");
                // An account with no official profile gets this alert. It is answered before
                // waiting for the code page.
                Assert.StartsWith("No Official Account Found: ", driver.Answer());
                driver.WaitFor<SelfRegistrationCodePage>();
                // A code of another organization's associated organization, left for RIVERSIDE.
                driver.Type("Self Registration Code", "METRONORTH");
                driver.Tap("Register");
                // This code also opens the registration form. Back returns to the code page so
                // that the second code can be tried.
                driver.WaitFor<SelfRegistrationPage>();
                driver.Back();
                // Lower-case input still matches, so the code lookup ignores case.
                driver.Type("Self Registration Code", "riverside");
                driver.Tap("Register");
                driver.WaitFor<SelfRegistrationPage>();
                // The State picker comes preselected. SelectedItem is read through Invoke because
                // the form's controls are touched only on the main thread.
                Assert.Equal("OR", StandInPlatform.Invoke(() => ((Picker)driver.Field("State")).SelectedItem));
                driver.Type("Phone Number", "5035550177");
                driver.Pick("Phone Type", "Cell");
                driver.Tap("Create");
                // The first Create is refused because the required Certification Level picker is
                // still empty. The alert names it, and the form stays open for the fix below.
                Assert.Contains("Certification Level", driver.Answer());
                // The Picker is found by its full title, asterisk included, and passed to Pick
                // directly.
                driver.Pick(driver.Find<Picker>(p => p.Title == "Certification Level *"), "State");
                driver.Type("City", "Salem");
                driver.Tap("Create");
                driver.WaitFor<AssignmentsPage>();

                // Reads the stored official back as the new user. Single passes only if exactly
                // one official comes back for this login.
                var official = driver.Get("api/organizations/1/officials", "casey.nguyen@example.com", "Welcome4").Single();
                Assert.Equal("Casey", (string)official["FirstName"]);
                Assert.Equal("Salem", (string)official["City"]);
                Assert.Equal("OR", (string)official["State"]);
                // 4 is the id the server stored for the "Cell" phone type picked above.
                Assert.Equal(4, (int)official["PhoneTypeId"]);
                // Custom field values are fetched for the new official's Id. Field 1 holding
                // "State" shows the Certification Level choice was saved with the profile.
                var fields = driver.Get($"api/organizations/1/custom-fields?categoryId=6&keyId={official["Id"]}", "casey.nguyen@example.com", "Welcome4");
                Assert.Equal("State", (string)fields.First(f => (int)f["CustomField"]["Id"] == 1)["CustomFieldValue"]["ItemValue"]);
            }
        }

        /// <summary>
        /// The form is filled so that only the server can fail, then Create is pressed with the
        /// server stopped. The form must still be the screen afterwards.
        /// </summary>
        [Fact]
        public void SelfRegistrationServiceFailureLeavesTheFormUsable()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("casey.nguyen@example.com", "Welcome4");
                // The no-profile alert is answered without checking its text.
                driver.Answer();
                driver.WaitFor<SelfRegistrationCodePage>();
                driver.Type("Self Registration Code", "riverside");
                driver.Tap("Register");
                driver.WaitFor<SelfRegistrationPage>();
                driver.Pick(driver.Find<Picker>(p => p.Title == "Certification Level *"), "State");
                driver.TapWithServerStopped("Create");
                Assert.IsType<SelfRegistrationPage>(driver.Screen);
            }
        }

        /// <summary>
        /// Only a well-formed, known address sends instructions and returns to login. Empty,
        /// malformed and unknown addresses each get their own status alert and leave the form
        /// showing.
        /// </summary>
        [Theory]
        [InlineData("alex.morgan@example.com", "Success: Password reset instructions have been sent to alex.morgan@example.com.", true)]
        [InlineData("", "Status: Please enter your email address.", false)]
        [InlineData("alex.morgan@example", "Status: Invalid email address.", false)]
        [InlineData("nobody@example.com", "Status: No account was found for this email address.", false)]
        public void ForgotPasswordSendsOrRefuses(string email, string alert, bool sent)
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.Tap("Forgot Password?");
                driver.WaitFor<ForgotPasswordPage>();
                driver.Type("Email", email);
                driver.Tap("Submit");
                Assert.Equal(alert, driver.Answer());
                // The page WaitFor returns tells the two outcomes apart: LoginPage when sent, the
                // form otherwise.
                Assert.Equal(sent, driver.WaitFor<Page>() is LoginPage);
            }
        }

        /// <summary>
        /// The duplicate check ignores case, as the upper-cased existing address shows. Each
        /// refused password differs from the accepted Ref123 in one way: five characters, no digit,
        /// no letter, or a "!".
        /// </summary>
        [Theory]
        [InlineData("new.ref@example.com", "Ref123", "Success: In a few minutes")]
        [InlineData("ALEX.MORGAN@example.com", "Ref123", "Status: Account already exists.")]
        [InlineData("", "Ref123", "Status: Please complete all fields to register.")]
        [InlineData("new.ref@example", "Ref123", "Status: Invalid email address.")]
        [InlineData("new ref@example.com", "Ref123", "Status: Invalid email address.")]
        [InlineData("new.ref@example.com", "Ref12", "Status: Invalid password.")]
        [InlineData("new.ref@example.com", "Refere", "Status: Invalid password.")]
        [InlineData("new.ref@example.com", "123456", "Status: Invalid password.")]
        [InlineData("new.ref@example.com", "Ref12!", "Status: Invalid password.")]
        public void NewAccountIsPendingOrRefused(string email, string password, string alert)
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.Tap("New Account");
                driver.WaitFor<NewAccountPage>();
                driver.Type("First Name", "Robin");
                driver.Type("Last Name", "Hale");
                driver.Type("Email", email);
                driver.Type("Password", password);
                driver.Pick("Time Zone", "Mountain Standard Time");
                driver.Tap("Register");
                // StartsWith is used because the success message continues past the words given in
                // the row.
                Assert.StartsWith(alert, driver.Answer());

                var created = alert.StartsWith("Success");
                // Success returns to login; every refusal keeps the new-account form.
                Assert.Equal(created, driver.WaitFor<Page>() is LoginPage);
                if (created)
                {
                    // A fresh registration can already be read with its own credentials, and it is
                    // stored with StatusId 2.
                    var user = driver.Get("api/users/me", email, password);
                    Assert.Equal(2, (int)user["StatusId"]);
                    Assert.Equal("Robin", (string)user["FirstName"]);
                }
            }
        }
    }
}
