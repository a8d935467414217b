// Stand-in for FreshMvvm's FreshNavigationContainer (the real library is not available here).
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// A NavigationPage that starts on the given page.
    /// </summary>
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page) : base(page)
        {
        }
    }
}
