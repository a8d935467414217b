using FreshMvvm;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Version.Plugin;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeLio
{
    public class LoginSelectOrgPageModel : FreshBasePageModel
    {
        public LoginSelectOrgPageModel()
        {
        }

        List<Organization> _Organizations;
        public List<Organization> Organizations
        {
            get
            {
                return _Organizations;
            }
            set
            {
                if (object.Equals(_Organizations, value))
                    return;

                _Organizations = value;
                RaisePropertyChanged(nameof(Organizations));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Back from the profile picker, the same organization can be chosen again.
            SelectedOrg = null;
        }

        public override void Init(object initData)
        {
            if (initData != null)
                Organizations = (List<Organization>)initData;
            else
                Organizations = null;
        }

        Organization _selectedOrg;
        public Organization SelectedOrg
        {
            get
            {
                return _selectedOrg;
            }
            set
            {
                if (object.Equals(_selectedOrg, value))
                    return;

                _selectedOrg = value;
                RaisePropertyChanged(nameof(SelectedOrg));

                if (value != null)
                    OrgSelected.Execute(value);
            }
        }

        public Command<Organization> OrgSelected
        {
            get
            {
                return new Command<Organization>(async (organization) =>
                {
                    // Save org id
                    Application.Current.Properties["OrgId"] = organization.OrganizationId;

                    try
                    {
                        // Get the list of continue with available profiles
                        List<Official> officials = await ApiHelper.Instance.GetOfficialsByOrganization(organization.OrganizationId);

                        if (officials.Count == 1)
                        {
                            // Auto continue with the one and only Official Profile

                            // Update client metrics for login event
                            ClientEnvironment ce = new ClientEnvironment()
                            {
                                App = "LanvoLin Officials",
                                Platform = Device.RuntimePlatform,
                                Version = CrossVersion.Current.Version
                            };
                            await ApiHelper.Instance.PostLogonHistoryAsync(ce);

                            // Track event in app center
                            Analytics.TrackEvent("logon_success", new Dictionary<string, string>{
                                { "User", CommonHelper.Instance.GetUserId().ToString() }
                            });

                            // Clear last event cache on login
                            Akavache.BlobCache.LocalMachine.InvalidateAll();

                            // Move to home view
                            Application.Current.Properties["IsUserLoggedIn"] = true;
                            Application.Current.Properties["OfficialId"] = officials[0].Id;
                            await Application.Current.SavePropertiesAsync();

                            // Set to previous master page
                            Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                        }
                        else
                        {
                            if ((organization.OfficialsModuleMode != null) && organization.OfficialsModuleMode.Equals("M"))
                            {
                                // Loop each official to retrieve
                                foreach (var official in officials)
                                {
                                    List<Organization> associatedOrganizations = await ApiHelper.Instance.GetOfficialAssociatedOrganizations(official.Id);

                                    if (associatedOrganizations.Count > 0)
                                    {
                                        // There should be 1 organization for the official profile, but in case the official is registered less buggy as compared to duplicating the official records:

                                        official.OrganizationName = associatedOrganizations[0].OrganizationName;
                                    }
                                    else
                                    {
                                        // default to the one organization for the email account

                                        official.OrganizationName = organization.OrganizationName;
                                    }
                                }
                            }

                            // Go to the multiple official profile selection
                            await CoreMethods.PushPageModel<LoginSelectProfilePageModel>(officials, false, true);
                        }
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
