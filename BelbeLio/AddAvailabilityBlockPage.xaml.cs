/*
 * Page whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddAvailabilityBlockPage : ContentPage
	{
		public AddAvailabilityBlockPage()
		{
			// Builds the XAML-declared controls.
			InitializeComponent();
		}
	}
}
