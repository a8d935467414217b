/*
 * Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssignmentsPage : ContentPage
	{
		public AssignmentsPage()
		{
			// Builds the XAML-declared controls; they don't exist before this call.
			InitializeComponent();
		}
	}
}
