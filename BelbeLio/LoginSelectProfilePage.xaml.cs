/*
 * Xamarin.Forms page with no logic beyond loading its XAML layout.
 */
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class LoginSelectProfilePage : ContentPage
    {
        public LoginSelectProfilePage()
        {
            InitializeComponent();
        }
    }
}
