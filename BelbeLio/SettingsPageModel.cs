/*
 * Holds the notification toggles and the profile-switching command for a settings page.
 * NotificationsEnabled works as a master switch that the three specific toggles read.
 * ChangeProfileButtonPressed fetches the user's organizations, then either switches profile
 * directly or hands off to the organization or profile picker page.
 */
using FreshMvvm;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelbeLio
{
    public class SettingsPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Master switch; changing it raises change events for the three dependent toggles as well
        /// as itself, since their getters read it.
        /// </summary>
        private bool _notificationsEnabled;
        public bool NotificationsEnabled
        {
            get
            {
                return _notificationsEnabled;
            }
            set
            {
                if (_notificationsEnabled == value) return;

                _notificationsEnabled = value;
                RaisePropertyChanged("AssignmentNotificationsEnabled");
                RaisePropertyChanged("RequestNotificationsEnabled");
                RaisePropertyChanged("PostGameNotificationsEnabled");
                RaisePropertyChanged();
            }
        }

        private bool _assignmentNotificationsEnabled;
        public bool AssignmentNotificationsEnabled
        {
            get
            {
                // Reads true only when both this toggle and the master are on; the stored value
                // survives the master being turned off, so turning it back on restores the earlier
                // choice.
                return (_assignmentNotificationsEnabled && NotificationsEnabled);
            }
            // Compares against the stored field, not the getter, so setting true while the master
            // is off stores it but still reads false.
            set
            {
                if (_assignmentNotificationsEnabled == value)
                    return;

                _assignmentNotificationsEnabled = value;
                RaisePropertyChanged();
            }
        }

        private bool _requestNotificationsEnabled;
        public bool RequestNotificationsEnabled
        {
            get
            {
                return (_requestNotificationsEnabled && NotificationsEnabled);
            }
            set
            {
                if (_requestNotificationsEnabled == value)
                    return;

                _requestNotificationsEnabled = value;
                RaisePropertyChanged();
            }
        }

        private bool _postGameNotificationsEnabled;
        public bool PostGameNotificationsEnabled
        {
            get
            {
                return (_postGameNotificationsEnabled && NotificationsEnabled);
            }
            set
            {
                if (_postGameNotificationsEnabled == value)
                    return;

                _postGameNotificationsEnabled = value;
                RaisePropertyChanged();
            }
        }

        public SettingsPageModel()
        {
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        /// <summary>
        /// Each read builds a new Command.
        /// </summary>
        public Command ChangeProfileButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    // With zero organizations neither branch below matches, and nothing happens.
                    List<Organization> organizations = await ApiHelper.Instance.GetOfficialOrganizations();

                    // A single organization is made current and its officials fetched; exactly one
                    // official switches straight to that profile, and any other count, including
                    // zero, opens the profile picker with the list.
                    if (organizations.Count == 1)
                    {
                        Application.Current.Properties["OrgId"] = organizations[0].OrganizationId;

                        List<Official> officials = await ApiHelper.Instance.GetOfficialsByOrganization(organizations[0].OrganizationId);

                        if (officials.Count == 1)
                        {
                            // The cache is cleared and the new OfficialId persisted before the
                            // confirmation alert, and the menu replaces the main page only after
                            // the alert is dismissed.
                            Akavache.BlobCache.LocalMachine.InvalidateAll();

                            Application.Current.Properties["OfficialId"] = officials[0].Id;

                            await Application.Current.SavePropertiesAsync();

                            await Application.Current.MainPage.DisplayAlert("Profile Change Success", "You are now signed in as " + officials[0].FullName + ".", "OK");
                            Xamarin.Forms.Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                        }
                        else
                        {
                            await CoreMethods.PushPageModel<SettingsSelectProfilePageModel>(officials);
                        }
                    }
                    else if (organizations.Count > 1)
                    {
                        // Several organizations go to the organization picker, which applies the
                        // same one-official shortcut to the chosen organization.
                        await CoreMethods.PushPageModel<SettingsSelectOrgPageModel>(organizations);
                    }
                });
            }
        }


    }
}
