/*
 * Code-behind for the self-registration page: when a page model with a custom-fields configuration
 * is bound, it binds the field data, then builds that configuration's layout and adds it to the
 * page's CustomFieldStackLayout container.
 */
using Xamarin.Forms;
using BelbeLio.Helpers;

namespace BelbeLio
{
	public partial class SelfRegistrationPage : ContentPage
	{
		public SelfRegistrationPage()
		{
			InitializeComponent();
		}
        /// <summary>
        /// Runs on each binding-context change; the data-binding step is awaited so it finishes
        /// before the layout is created.
        /// </summary>
        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

			// A context of any other type, or null, yields null here, and the page adds nothing.
			var pageModel = BindingContext as SelfRegistrationPageModel;
			if(pageModel != null)
            {
                if (pageModel.customFieldsConfiguration != null)
                {
                    //Custom Field data binding
                    await CustomFieldHelper.CustomFieldsDataBind(pageModel.customFieldsConfiguration);
                    //Create stack layout
                    CustomFieldHelper.CustomFieldsCreateStackLayout(pageModel.customFieldsConfiguration);
                    // The page adds the configuration's layout only when it is non-null after the
                    // create step.
                    if(pageModel.customFieldsConfiguration.StackLayout != null)
                    {
                        CustomFieldStackLayout.Children.Add(pageModel.customFieldsConfiguration.StackLayout);
                    } 
                }
            }
        }
    }
}
