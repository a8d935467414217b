/*
 * Lets the user choose an organization from a list passed in on navigation, then switch to an
 * official profile in it. Selecting an item sets SelectedOrg, whose setter runs OrgSelected. That
 * command makes the organization current and signs in directly when it has exactly one official.
 * Otherwise it pushes the profile picker with the officials, labelled by organization when the
 * organization's mode is "M".
 */
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelbeLio
{
    public class SettingsSelectOrgPageModel : FreshBasePageModel
    {
        private List<Organization> _organizations;
        public List<Organization> Organizations
        {
            get
            {
                return _organizations;
            }

            set
            {
                if (object.Equals(_organizations, value))
                    return;

                _organizations = value;
                RaisePropertyChanged();
            }
        }

        private Organization _selectedOrg;
        public SettingsSelectOrgPageModel()
        {
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Back from the profile picker, the same organization can be chosen again.
            SelectedOrg = null;
        }

        /// <summary>
        /// Receives the object given to PushPageModel; the cast throws InvalidCastException for
        /// anything but a List&lt;Organization&gt;, and null leaves Organizations null.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
            {
                Organizations = (List<Organization>)initData;
            }
            else
                Organizations = null;
        }

        public Organization SelectedOrg
        {
            get { return _selectedOrg; }
            set
            {
                if (object.Equals(_selectedOrg, value))
                    return;

                // The selection is reset each time the page appears, so tapping the organization
                // chosen before fires OrgSelected again.
                _selectedOrg = value;
                RaisePropertyChanged();

                //When an item is selected, send the organization to the next page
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
                    try
                    {
                        // OrgId is stored before the officials are fetched, so it stays set even
                        // if the fetch fails.
                        Application.Current.Properties["OrgId"] = organization.OrganizationId;

                        List<Official> officials = await ApiHelper.Instance.GetOfficialsByOrganization(organization.OrganizationId);

                        // One official signs in directly: the cache is cleared, OfficialId is
                        // persisted, and the menu replaces the main page after the alert.
                        if (officials.Count == 1)
                        {
                            Akavache.BlobCache.LocalMachine.InvalidateAll();
                            Application.Current.Properties["OfficialId"] = officials[0].Id;

                            await Application.Current.SavePropertiesAsync();
                            await Application.Current.MainPage.DisplayAlert("Profile Change Success", "You are now signed in as " + officials[0].FullName + ".", "OK");

                            Xamarin.Forms.Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                        }
                        else
                        {
                            // In mode "M" each official is labelled with its first associated
                            // organization's name, or the chosen organization's name when it has
                            // none; this makes one sequential API call per official, so five
                            // officials mean five calls before the picker opens.
                            if (organization.OfficialsModuleMode != null && organization.OfficialsModuleMode.Equals("M"))
                            {
                                foreach (Official official in officials)
                                {
                                    List<Organization> associatedOrganizations = await ApiHelper.Instance.GetOfficialAssociatedOrganizations(official.Id);

                                    if (associatedOrganizations.Count > 0)
                                        official.OrganizationName = associatedOrganizations[0].OrganizationName;
                                    else
                                        official.OrganizationName = organization.OrganizationName;
                                }
                            }

                            await CoreMethods.PushPageModel<SettingsSelectProfilePageModel>(officials);
                        }
                    }
                    catch (ApiException e1) 
                    {
                        // Logged without user properties; SelectedOrg stays set, so tapping the
                        // same item again does nothing until the page reappears.
                        Crashes.TrackError(e1);
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

    }
}
