/*
 * Xamarin.Forms page whose constructor only builds the controls declared in its XAML.
 */
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class SelfRegistrationCodePage : ContentPage
    {
        public SelfRegistrationCodePage()
        {
            InitializeComponent();
        }
    }
}
