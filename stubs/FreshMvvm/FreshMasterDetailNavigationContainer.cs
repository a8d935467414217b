// Stand-in for FreshMvvm's FreshMasterDetailNavigationContainer (the real library is not
// available here). The app's subclass sets Master and Detail itself.
using Xamarin.Forms;

namespace FreshMvvm
{
#pragma warning disable CS0618 // MasterDetailPage is what the app builds on
    public class FreshMasterDetailNavigationContainer : MasterDetailPage
#pragma warning restore CS0618
    {
        public FreshMasterDetailNavigationContainer()
        {
        }
    }
}
