/*
 * Loads the signed-in official each time the page appears and turns that record into a full name
 * plus a list of label and value rows for the page to bind to. The four bindable properties raise
 * PropertyChanged only when their value changes. DetailsVisible and EditEnabled start false and
 * are set true only after a load succeeds. A 401 from the service is reported to App Center, shown
 * in an alert and ends in a logout; other service errors are reported and shown but leave the page
 * as it was. The two commands push the profile editor and the Settings page onto this page's
 * navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Page model showing the signed-in official's profile. Edit opens the profile editor; Change
    /// Profile opens the Settings page, whose button of the same name does the switch.
    /// </summary>
    public class ProfilePageModel : FreshBasePageModel
    {
        private string _fullName;
        public string FullName
        {
            get => _fullName;
            set
            {
                // Ordinal comparison, so only an exact change of text raises the event; setting
                // null over null returns early.
                if (string.Equals(_fullName, value, StringComparison.Ordinal))
                    return;

                _fullName = value;
                RaisePropertyChanged(nameof(FullName));
            }
        }

        private List<ListItem> _profileItems;
        public List<ListItem> ProfileItems
        {
            get => _profileItems;
            set
            {
                // List does not override Equals, so this compares references: any new list, even
                // one with the same rows, raises the event, which is why each load builds a fresh
                // list.
                if (Equals(_profileItems, value))
                    return;

                _profileItems = value;
                RaisePropertyChanged(nameof(ProfileItems));
            }
        }

        private bool _detailsVisible;
        public bool DetailsVisible
        {
            get => _detailsVisible;
            set
            {
                if (_detailsVisible == value)
                    return;

                _detailsVisible = value;
                RaisePropertyChanged(nameof(DetailsVisible));
            }
        }

        private bool _editEnabled;
        /// <summary>
        /// Edit is offered only once the profile has loaded.
        /// </summary>
        public bool EditEnabled
        {
            get => _editEnabled;
            set
            {
                if (_editEnabled == value)
                    return;

                _editEnabled = value;
                RaisePropertyChanged(nameof(EditEnabled));
            }
        }

        /// <summary>
        /// The resolver creates page models with Activator.CreateInstance, so this parameterless
        /// constructor must stay.
        /// </summary>
        public ProfilePageModel()
        {
        }

        /// <summary>
        /// Reloads on each appearance, so changes saved in the editor show on return.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                Official official = await ApiHelper.Instance.GetCurrentOfficial();

                var profileItems = new List<ListItem>();

                // Only fields with text get a row.
                if (!string.IsNullOrWhiteSpace(official.PrimaryEmail))
                {
                    profileItems.Add(new ListItem { Label = "Primary Email", Value = official.PrimaryEmail });
                }
                if (!string.IsNullOrWhiteSpace(official.SecondaryEmail))
                {
                    profileItems.Add(new ListItem { Label = "Secondary Email", Value = official.SecondaryEmail });
                }
                if (!string.IsNullOrWhiteSpace(official.PhoneFormattedComplete()))
                {
                    profileItems.Add(new ListItem { Label = "Primary Phone", Value = official.PhoneFormattedComplete() });
                }
                if (!string.IsNullOrWhiteSpace(official.SecondaryPhoneFormattedComplete()))
                {
                    profileItems.Add(new ListItem { Label = "Secondary Phone", Value = official.SecondaryPhoneFormattedComplete() });
                }

                // Street on the first line, city, state and zip on the second.
                StringBuilder address = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(official.StreetAddress))
                {
                    address.Append(official.StreetAddress);
                }
                if (!string.IsNullOrWhiteSpace(official.CityStateZip))
                {
                    // The newline goes in only when a street came first, so "12 Oak St" and "
                    // Springfield, IL 62701 " give "12 Oak St\nSpringfield, IL 62701", and a city
                    // line alone has no leading break; only CityStateZip is trimmed.
                    if (address.Length > 0)
                    {
                        address.Append("\n");
                    }
                    address.Append(official.CityStateZip.Trim());
                }
                // With neither a street nor a city line there is no Address row at all.
                if (address.Length > 0)
                {
                    profileItems.Add(new ListItem { Label = "Address", Value = address.ToString() });
                }

                if (official.Birthday.HasValue)
                {
                    // Month and day without leading zeros, so 9 March 1985 shows as 3/9/1985; the
                    // slash is the current culture's date separator.
                    profileItems.Add(new ListItem { Label = "Date of Birth", Value = official.Birthday.Value.ToString("M/d/yyyy") });
                }
                if (!string.IsNullOrWhiteSpace(official.Status))
                {
                    profileItems.Add(new ListItem { Label = "Status", Value = official.Status });
                }

                // Assigned only after every row is built, so an exception while building leaves
                // all four properties as they were.
                FullName = official.FullName;
                ProfileItems = profileItems;
                DetailsVisible = true;
                EditEnabled = true;
            }
            catch (ApiUnauthorizedException u)
            {
                // ApiUnauthorizedException derives from ApiException, so this clause has to come
                // before the ApiException one; in the other order the compiler rejects it as
                // already caught.
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(u, properties);
                // The alert is awaited first, so the user reads the message before Logout runs.
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ae)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ae, properties);
                // No logout here; the page keeps whatever the last successful load showed.
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }

        public Command EditButtonPressed
        {
            get
            {
                // Each read of the property builds a new Command.
                return new Command(async () =>
                {
                    // The single bool argument selects the animate overload, so this is an
                    // animated, non-modal push with no init data.
                    await CoreMethods.PushPageModel<EditProfilePageModel>(true);
                });
            }
        }

        /// <summary>
        /// Opens the Settings page; its Change Profile button switches the organization or profile.
        /// </summary>
        public Command ChangeProfileButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    // Pushed onto this page's stack, so going back makes this page appear again
                    // and reload the profile.
                    await CoreMethods.PushPageModel<SettingsPageModel>(true);
                });
            }
        }
    }
}
