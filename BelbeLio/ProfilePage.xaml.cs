/*
 * Code-behind for a Xamarin.Forms page defined in XAML.
 */
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            // Builds the XAML controls; run before using them.
            InitializeComponent();
        }
    }
}
