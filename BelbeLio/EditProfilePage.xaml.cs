/*
 * When a binding context arrives that is an EditProfilePageModel with a custom-field
 * configuration, the page binds that configuration's data, builds its layout, and appends the
 * result to CustomFieldStackLayout.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using BelbeLio.Helpers;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BelbeLio
{
    public partial class EditProfilePage : ContentPage
    {
        public EditProfilePage()
        {
            this.InitializeComponent();
        }
		
		/// <summary>
		/// Because this is async void, the override returns at the first await and the layout is
		/// added later.
		/// </summary>
		protected override async void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var pageModel = BindingContext as EditProfilePageModel;
			
			if (pageModel != null && pageModel.customFieldsConfiguration != null)
			{
				// Data binding is awaited before the layout is built from the configuration.
				await CustomFieldHelper.CustomFieldsDataBind(pageModel.customFieldsConfiguration);
				CustomFieldHelper.CustomFieldsCreateStackLayout(pageModel.customFieldsConfiguration);
				
				if (pageModel.customFieldsConfiguration.StackLayout != null)
				{
					CustomFieldStackLayout.Children.Add(pageModel.customFieldsConfiguration.StackLayout);
				}
			}
		}
    }
}
