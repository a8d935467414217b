/*
 * Code-behind for a XAML resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            // Loads the resources declared in XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
