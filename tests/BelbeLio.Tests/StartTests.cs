using System.Linq;
using BelbeLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace BelbeLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutStartShowsLoginAndStoredSignInOpensAssignments()
        {
            using (var driver = new Driver())
            {
                Assert.IsType<LoginPage>(driver.Start());
                driver.SignIn("alex.morgan@example.com", "Referee1");
                driver.WaitFor<AssignmentsPage>();
                Assert.IsType<CustomMasterDetail>(StandInPlatform.Invoke(() => Application.Current.MainPage));

                driver.Restart();
                driver.WaitFor<AssignmentsPage>();
                Assert.NotEmpty(driver.Items<Assignment>());
            }
        }
    }
}
