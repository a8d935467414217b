using System;
using System.Linq;
using BelbeLio.Helpers;
using BelbeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class StartTests
    {
        /// <summary>Jobs 1 and 17: signed out -> login; sleep, then the stored sign-in reopens the menu on Assignments.</summary>
        [Fact]
        public void SignedOutStartShowsLoginAndStoredSignInOpensAssignments()
        {
            using (var driver = new Driver())
            {
                Assert.IsType<LoginPage>(driver.Start());
                driver.SignIn("alex.morgan@example.com", "Referee1");
                driver.WaitFor<AssignmentsPage>();
                Assert.IsType<CustomMasterDetail>(StandInPlatform.Invoke(() => Application.Current.MainPage));
                // The password is kept in secure storage, not in the app's plain properties.
                Assert.DoesNotContain("Referee1", System.IO.File.ReadAllText(System.IO.Path.Combine(StandInPlatform.DataFolder, "properties.xml")));

                // Restart with no second SignIn call, so reaching Assignments here proves the
                // stored sign-in was used.
                driver.Restart();
                driver.WaitFor<AssignmentsPage>();
                Assert.IsType<CustomMasterDetail>(StandInPlatform.Invoke(() => Application.Current.MainPage));
                // A non-empty list shows that the reopened session could also load assignments.
                Assert.NotEmpty(driver.Items<Assignment>());
            }
        }

        [Fact]
        public void EndOfLifeNoticeShowsTheServiceWordsOnStartAndResume()
        {
            // The seed callback edits the service data before start, turning the end-of-life flag
            // on with a custom message.
            using (var driver = new Driver(seed =>
            {
                seed["EndOfLifeNotice"]["IsEndOfLife"] = true;
                seed["EndOfLifeNotice"]["Message"] = "Install version 9.";
            }))
            {
                driver.Start();
                // The alert text is the prefix "Update Required: " followed by the seeded message.
                Assert.Equal("Update Required: Install version 9.", driver.Answer());
                // A resume must raise the same notice again, not only the first start.
                StandInPlatform.Invoke(driver.App.SendResume);
                Assert.Equal("Update Required: Install version 9.", driver.Answer());
                // The notice does not move the app off the login page.
                Assert.IsType<LoginPage>(driver.Screen);
            }
        }

        [Theory]
        [InlineData("dark", true)]
        [InlineData("light", false)]
        [InlineData("", false)]
        public void DeviceThemeChoosesTheColours(string theme, bool dark)
        {
            using (var driver = new Driver())
            {
                // Set before Start so start-up sees the theme; "dark" gives a black background
                // with white text, while "light" and an empty value both give the light colours.
                Environment.SetEnvironmentVariable("BELBELIO_DEVICE_THEME", theme);
                driver.Start();
                StandInPlatform.Invoke(() =>
                {
                    Assert.Equal(dark ? Color.Black : Color.White, Application.Current.Resources["PageBackgroundColor"]);
                    Assert.Equal(dark ? Color.White : Color.Black, Application.Current.Resources["PrimaryTextColor"]);
                });
            }
        }

        [Fact]
        public void SignOutFromTheMenuForgetsTheSignIn()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("alex.morgan@example.com", "Referee1");
                driver.WaitFor<AssignmentsPage>();
                StandInPlatform.Invoke(() =>
                {
                    // The cast chain expects MainPage to be a FlyoutPage whose flyout is a
                    // NavigationPage showing the menu ContentPage.
                    var menu = (ContentPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Flyout).CurrentPage;
                    // Single throws unless exactly one nested button reads "Sign Out".
                    var button = ((StackLayout)menu.Content).Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<Button>().Single(b => b.Text == "Sign Out");
                    ((IButtonController)button).SendClicked();
                });
                driver.WaitFor<LoginPage>();
                // Landing on login after a restart shows the stored sign-in was cleared.
                Assert.IsType<LoginPage>(driver.Restart());
            }
        }

        [Fact]
        public void UnauthorizedAnswerSignsOut()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.SignIn("alex.morgan@example.com", "Referee1");
                driver.WaitFor<AssignmentsPage>();
                // Replacing the header with a wrong password makes the service reject the next
                // request.
                StandInPlatform.Invoke(() => ApiHelper.Instance.SetAuthenticationHeaderValue("alex.morgan@example.com", "wrong"));
                driver.Menu("Assignments");
                Assert.Equal("Signed Out: Your sign-in is no longer valid. Please sign in again.", driver.Answer());
                driver.WaitFor<LoginPage>();
                // The rejected request also clears the stored sign-in, so a restart opens login.
                Assert.IsType<LoginPage>(driver.Restart());
            }
        }

        [Fact]
        public void TermsLinkOpensTheTerms()
        {
            using (var driver = new Driver())
            {
                driver.Start();
                driver.Tap("By logging in you agree to Northwind Apps' terms of service.");
                // Last is used because the platform records every opened address, and only the
                // newest comes from this tap.
                Assert.Equal(new Uri("http://go.lanvolin.com/terms"), StandInPlatform.OpenedUris.Last());
            }
        }
    }
}
