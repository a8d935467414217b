/*
 * Xamarin.Forms page code-behind whose constructor only loads the layout declared in its XAML.
 */
using Xamarin.Forms;

using Telerik.XamarinForms.Input;
using Xamarin.Essentials;
using Syncfusion.XForms.TextInputLayout;

namespace BelbeLio
{
    public partial class EditAvailabilityBlockPage : ContentPage
    {
        public EditAvailabilityBlockPage()
        {
            // Builds the XAML-declared controls; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
