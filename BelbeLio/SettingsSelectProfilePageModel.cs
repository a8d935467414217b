/*
 * Shows the officials passed in on navigation and signs the user in as the one selected. Setting
 * SelectedOfficial runs OfficialSelected, which clears the local cache, stores and persists the
 * official's id, confirms with an alert and replaces the main page with the menu.
 */
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelbeLio
{
    public class SettingsSelectProfilePageModel : FreshBasePageModel
    {
        private List<Official> _officials;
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
                RaisePropertyChanged();
            }
        }

        private Official _selectedOfficial;
        public SettingsSelectProfilePageModel()
        {
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        /// <summary>
        /// Receives the object given to PushPageModel; the cast throws InvalidCastException for
        /// anything but a List&lt;Official&gt;, and null leaves Officials null.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
            {
                Officials = (List<Official>)initData;
            }
            else
                Officials = null;
        }

        public Official SelectedOfficial
        {
            get { return _selectedOfficial; }
            set
            {
                // SelectedOfficial is not cleared when the page appears, so selecting the official
                // already held returns here without running the command.
                if (object.Equals(_selectedOfficial, value))
                    return;

                _selectedOfficial = value;
                RaisePropertyChanged();

                //When an item is selected, sign in as that official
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
                    try
                    {
                        // Cached data is cleared before OfficialId changes, and the properties are
                        // persisted before the alert; the menu appears only after the alert is
                        // dismissed.
                        Akavache.BlobCache.LocalMachine.InvalidateAll();
                        Application.Current.Properties["OfficialId"] = official.Id;

                        await Application.Current.SavePropertiesAsync();
                        await Application.Current.MainPage.DisplayAlert("Profile Change Success", "You are now signed in as " + official.FullName + ".", "OK");

                        Xamarin.Forms.Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                    }
                    catch (ApiException e1)
                    {
                        Crashes.TrackError(e1);
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }
    }
}
