/*
 * Xamarin.Forms page whose whole layout comes from compiled XAML.
 */
namespace BelbeLio
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class SettingsSelectOrgPage : ContentPage
  {
    public SettingsSelectOrgPage()
    {
      // Builds the controls declared in the XAML.
      InitializeComponent ();
    }
  }
}
