/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAccountPage : ContentPage {
        public NewAccountPage() {
            // Builds the XAML-declared controls; they cannot be used before this runs.
            InitializeComponent();
        }
    }
}
