/*
 * Shows an edit page for a post-game report: when the binding context becomes an
 * EditPostGameReportPageModel with a custom-fields configuration, it binds that configuration's
 * data, builds a stack layout from it and adds the layout to CustomFieldStackLayout.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeLio.Helpers;

namespace BelbeLio {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPostGameReportPage : ContentPage {
        public EditPostGameReportPage() {
            InitializeComponent();
        }

        protected override async void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            var pageModel = BindingContext as EditPostGameReportPageModel;
            if (pageModel != null && pageModel.customFieldsConfiguration != null) {
                // The data binding is awaited first, so the layout is built from the bound data.
                await CustomFieldHelper.CustomFieldsDataBind(pageModel.customFieldsConfiguration);
                CustomFieldHelper.CustomFieldsCreateStackLayout(pageModel.customFieldsConfiguration);
                // If the helper produced no layout, nothing is added.
                if (pageModel.customFieldsConfiguration.StackLayout != null) {
                    CustomFieldStackLayout.Children.Add(pageModel.customFieldsConfiguration.StackLayout);
                }
            }
        }
    }
}
