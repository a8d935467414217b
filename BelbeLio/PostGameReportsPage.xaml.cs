/*
 * Defines a Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostGameReportsPage : ContentPage
    {
        public PostGameReportsPage()
        {
            // Builds the XAML-declared elements, which cannot be used until this call runs.
            InitializeComponent();
        }
    }
}
