/*
 * Xamarin.Forms content page whose constructor only builds its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditAssignmentPage : ContentPage
	{
		public EditAssignmentPage()
		{
			InitializeComponent();
		}
	}
}
