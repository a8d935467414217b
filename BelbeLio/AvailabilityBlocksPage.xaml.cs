/*
 * Xamarin.Forms page code-behind whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class AvailabilityBlocksPage : ContentPage
    {
        public AvailabilityBlocksPage()
        {
            // Builds the XAML-declared controls before the page is shown.
            InitializeComponent();
        }
    }
}
