/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Loads the XAML-declared controls into this page.
            InitializeComponent();
        }
    }
}
