/*
 * Help page whose constructor only loads the layout declared in its XAML markup.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace BelbeLio
{
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
