/*
 * Xamarin.Forms page whose content and controls come entirely from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    public partial class SettingsSelectProfilePage : ContentPage
    {
        public SettingsSelectProfilePage()
        {
            // Builds the page's controls from the XAML.
            InitializeComponent();
        }
    }
}
