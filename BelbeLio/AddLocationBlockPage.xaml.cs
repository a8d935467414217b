/*
 * A Xamarin.Forms page whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddLocationBlockPage : ContentPage
    {
        public AddLocationBlockPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
