/*
 * A Xamarin.Forms page whose controls come entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLocationBlockPage : ContentPage
    {
        public EditLocationBlockPage()
        {
            // Builds the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
