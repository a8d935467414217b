using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSelectOrgPage : ContentPage
    {
        public LoginSelectOrgPage()
        {
            InitializeComponent();
        }
    }
}
