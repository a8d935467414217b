/*
 * Lets the user pick one official profile from the list handed over by the login or organization
 * pages, then finishes the login. Init receives that list as navigation data; choosing an item
 * sets SelectedOfficial, whose setter executes OfficialSelected, which posts the logon record,
 * stores IsUserLoggedIn and OfficialId, saves the properties and replaces the main page with the
 * menu.
 */
using System;
using BelbeLio.Models;
using BelbeLio.Helpers;
using FreshMvvm;
using Xamarin.Forms;
using BelbeLio.Services;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Version.Plugin;
using Xamarin.Essentials;

namespace BelbeLio
{
    public class LoginSelectProfilePageModel : FreshBasePageModel
    {
        public LoginSelectProfilePageModel()
        {
        }

        List<Official> _officials;
        public List<Official> Officials
        {
            get
            {
                return _officials;
            }
            set
            {
                if (object.Equals(_officials, value))
                    return;

                _officials = value;
                RaisePropertyChanged(nameof(Officials));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public override void Init(object initData)
        {
            // initData must be a List<Official> or null; any other type throws
            // InvalidCastException at the cast.
            if (initData != null)
                Officials = (List<Official>)initData;
            else
                Officials = null;
        }


        Official _selectedOfficial;
        public Official SelectedOfficial
        {
            get
            {
                return _selectedOfficial;
            }
            set
            {
                // Selecting the item already held does nothing, because the setter returns before
                // raising the change or running the command.
                if (object.Equals(_selectedOfficial, value))
                    return;

                _selectedOfficial = value;
                RaisePropertyChanged(nameof(SelectedOfficial));

                // Clearing the selection to null only notifies the view and does not start a
                // login.
                if (value != null)
                    OfficialSelected.Execute(value);
            }
        }

        public Command<Official> OfficialSelected
        {
            get
            {
                return new Command<Official>(async (official) =>
                {
                    // Update client metrics for login event
                    ClientEnvironment ce = new ClientEnvironment()
                    {
                        App = "LanvoLin Officials",
                        Platform = Device.RuntimePlatform,
                        Version = CrossVersion.Current.Version
                    };

                    try
                    {
                        // Awaited first: if it throws ApiException, nothing below runs,
                        // IsUserLoggedIn and OfficialId stay as they were and only the service
                        // error alert appears.
                        await ApiHelper.Instance.PostLogonHistoryAsync(ce);

                        // Track event in app center
                        Analytics.TrackEvent("logon_success", new Dictionary<string, string>{
                            { "User", CommonHelper.Instance.GetUserId().ToString() }
                        });

                        // Clear last event cache on login
                        Akavache.BlobCache.LocalMachine.InvalidateAll();

                        // Move to home view
                        Application.Current.Properties["IsUserLoggedIn"] = true;

                        Application.Current.Properties["OfficialId"] = official.Id;

                        // Persists OfficialId together with the UserId, Email, ICalUrl and OrgId
                        // values that the earlier login pages put in Properties.
                        await Application.Current.SavePropertiesAsync();

                        // Set to previous master page
                        Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                    }
                    catch (ApiException ex)
                    {
                        // Track error in app center
                        Crashes.TrackError(ex);

                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }

                });
            }
        }
    }
}
