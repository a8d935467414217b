/*
 * Drives a sign-up form where a signed-in user creates their own official profile in the current
 * organization. The constructor prepares the custom-field settings. ViewIsAppearing loads the
 * organization, a new Official prefilled from the user profile, and the state and phone-type
 * lists. The CreateButtonPressed command validates the form, posts the new official and, on
 * success, finishes sign-in and replaces the main page with the menu. The form binds to Official
 * and to the two unformatted phone strings, and the command shifts the phone-type indexes on
 * Official down by one while it validates and saves, then shifts them back before it ends.
 */
using FreshMvvm;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace BelbeLio
{
    public class SelfRegistrationPageModel : FreshBasePageModel
    {
        private Organization _organization;
        private Official _official;
        /// <summary>
        /// Shared by the constructor, the validation step and the save step; KeyId stays 0 until an
        /// official is created, then takes the new id so the custom field values are saved against
        /// it.
        /// </summary>
        public CustomFieldConfiguration customFieldsConfiguration;
        public Organization Organization
        {
            get
            {
                return _organization;
            }

            set
            {
                // Like the other properties here, the setter skips equal values so no change event
                // fires for them; object.Equals checks reference and null first, then falls back
                // to the type's own Equals.
                if (object.Equals(_organization, value))
                    return;

                _organization = value;
                RaisePropertyChanged();
            }
        }

        public Official Official
        {
            get
            {
                return _official;
            }

            set
            {
                if (object.Equals(_official, value))
                    return;

                _official = value;
                RaisePropertyChanged();
            }
        }

        private bool _busy;
        public bool Busy
        {
            get
            {
                return _busy;
            }

            set
            {
                if (_busy == value)
                    return;

                _busy = value;
                RaisePropertyChanged();
            }
        }

        private List<string> _states;
        public List<string> States
        {
            get
            {
                return _states;
            }

            set
            {
                if (object.Equals(_states, value))
                    return;

                _states = value;
                RaisePropertyChanged();
            }
        }

        private List<string> _phoneTypes;
        public List<string> PhoneTypes
        {
            get
            {
                return _phoneTypes;
            }

            set
            {
                if (object.Equals(_phoneTypes, value))
                    return;

                _phoneTypes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raw phone text bound to the form; validation accepts only exactly ten digits, e.g.
        /// 5551234567, so 555-123-4567 (12 characters) is rejected.
        /// </summary>
        private string _primaryPhoneNumberUnformatted;
        public string PrimaryPhoneNumberUnformatted
        {
            get
            {
                return _primaryPhoneNumberUnformatted;
            }

            set
            {
                if (string.Equals(_primaryPhoneNumberUnformatted, value, StringComparison.Ordinal))
                    return;

                _primaryPhoneNumberUnformatted = value;
                RaisePropertyChanged();
            }
        }

        private string _secondaryPhoneNumberUnformatted;
        public string SecondaryPhoneNumberUnformatted
        {
            get
            {
                return _secondaryPhoneNumberUnformatted;
            }

            set
            {
                if (string.Equals(_secondaryPhoneNumberUnformatted, value, StringComparison.Ordinal))
                    return;

                _secondaryPhoneNumberUnformatted = value;
                RaisePropertyChanged();
            }
        }

        public SelfRegistrationPageModel()
        {
            // Resets the stored official id to 0; the command sets it to the created official's id
            // once creation succeeds.
            Application.Current.Properties["OfficialId"] = 0;

            customFieldsConfiguration = new CustomFieldConfiguration();
            customFieldsConfiguration.CategoryId = CustomFieldHelper.CustomFieldCategory.Officials;
            customFieldsConfiguration.Enabled = true;
            customFieldsConfiguration.IsPublicPage = true;
            customFieldsConfiguration.KeyId = 0;
            // The organization and user ids come from CommonHelper here because Organization is
            // not loaded until the page appears.
            customFieldsConfiguration.OrganizationId = CommonHelper.Instance.GetOrganizationId();
            customFieldsConfiguration.UserId = CommonHelper.Instance.GetUserId();
        }

        /// <summary>
        /// Runs each time the page appears, so each appearance replaces Official with a fresh one
        /// and discards anything typed before; exceptions other than the two API types caught below
        /// are not handled here.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                int organizationId = CommonHelper.Instance.GetOrganizationId();

                // Organization is loaded first because its DefaultState drives the state
                // preselection below and its OrganizationId is used when the form is submitted.
                Organization = await ApiHelper.Instance.GetOrganization(organizationId);

                Official = new Official();

                UserProfile userProfile = await ApiHelper.Instance.GetUserProfileAsync();

                Official.FirstName = userProfile.FirstName;
                Official.LastName = userProfile.LastName;
                Official.PrimaryEmail = userProfile.Email;

                // With a default state the list is copied item by item so the matching position
                // can be recorded, e.g. a default matching the third entry sets SelectedStateIndex
                // to 2; with no match the index keeps the value new Official() gave it.
                if(!String.IsNullOrEmpty(Organization.DefaultState))
                {
                    List<string> stateList = new List<string>();
                    List<string> stateItemList = CommonHelper.Instance.GetStateItemList(false);

                    for (int index = 0; index < stateItemList.Count; index++)
                    {
                        string stateAbbreviation = stateItemList[index];

                        // Matching is exact and case-sensitive, since string.Equals is ordinal;
                        // the loop does not break, so if the list held duplicates the last match
                        // would win.
                        if (stateAbbreviation.Equals(Organization.DefaultState))
                            Official.SelectedStateIndex = index;

                        stateList.Add(stateAbbreviation);
                    }

                    States = stateList;
                }
                else
                    States = CommonHelper.Instance.GetStateItemList(false);

                // The command treats picker position 0 as no type chosen, because it subtracts one
                // and then tests for >= 0.
                PhoneTypes = CommonHelper.Instance.GetPhoneTypesList(true);
                // The State picker bound its index before the list arrived; tell it once more.
                RaisePropertyChanged("Official");
            }
            catch (ApiUnauthorizedException e1)
            {
                // An unauthorized failure is logged with the user id, and the alert is awaited
                // before Logout so the user sees it before the session ends.
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "User", CommonHelper.Instance.GetUserId().ToString() }
                };
                Crashes.TrackError(e1, properties);

                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);

                CommonHelper.Instance.Logout();
            }
            catch (ApiException e1)
            {
                // Any other API failure is logged and reported, leaving the page in place with
                // whatever was loaded before the failure.
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "User", CommonHelper.Instance.GetUserId().ToString() }
                };
                Crashes.TrackError(e1, properties);

                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }

        /// <summary>
        /// Each read builds a new Command. The handler runs in four stages: turn nulls into empty
        /// strings so Length checks can't throw, validate and collect messages, save and finish
        /// sign-in only when no message was collected, then restore the phone-type indexes.
        /// </summary>
        public Command CreateButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    Busy = true;

                    List<string> validateMessages = new List<string>();

                    // From here on an empty string means not entered, and every later check tests
                    // Length == 0 rather than null.
                    if (PrimaryPhoneNumberUnformatted == null)
                    {
                        PrimaryPhoneNumberUnformatted = "";
                    }

                    if (SecondaryPhoneNumberUnformatted == null)
                    {
                        SecondaryPhoneNumberUnformatted = "";
                    }

                    if (Official.SecondaryPhoneExtension == null)
                    {
                        Official.SecondaryPhoneExtension = "";
                    }

                    if (Official.PhoneExtension == null)
                    {
                        Official.PhoneExtension = "";
                    }

                    // Shifts picker positions down by one so the first picker entry becomes -1 and
                    // every test below reads >= 0 as a chosen type; e.g. picker position 2 becomes
                    // 1.
                    Official.SelectedPrimaryPhoneTypeIndex = Official.SelectedPrimaryPhoneTypeIndex - 1;
                    Official.SelectedSecondaryPhoneTypeIndex = Official.SelectedSecondaryPhoneTypeIndex - 1;

                    // An empty number is allowed; a non-empty one must be exactly 10 characters,
                    // all digits, so the area code is required.
                    if (PrimaryPhoneNumberUnformatted.Length > 0)
                    {
                        if (PrimaryPhoneNumberUnformatted.Length != 10 || !CommonHelper.Instance.IsDigitsOnly(PrimaryPhoneNumberUnformatted))
                        {
                            validateMessages.Add("Primary Phone Invalid (Be sure to include area code and use only digits).");
                        }
                    }

                    // The two extension checks are independent, so an extension that is
                    // non-numeric and has no number behind it yields two messages.
                    if (Official.PhoneExtension.Length > 0)
                    {
                        if (!CommonHelper.Instance.IsDigitsOnly(Official.PhoneExtension))
                        {
                            validateMessages.Add("Primary Phone Extension. Be sure to use only digits.");
                        }

                        if (PrimaryPhoneNumberUnformatted.Length == 0)
                        {
                            validateMessages.Add("Primary Phone Extension. Primary Phone Number required for extension.");
                        }
                    }

                    // A chosen type without a number is rejected, but a number without a type
                    // passes and is later saved with type id 0 (shifted index -1 plus one).
                    if (Official.SelectedPrimaryPhoneTypeIndex >= 0 && PrimaryPhoneNumberUnformatted.Length == 0)
                    {
                        validateMessages.Add("Primary Phone Type. Primary Phone Number required for phone type.");
                    }

                    if (SecondaryPhoneNumberUnformatted.Length > 0)
                    {
                        if (SecondaryPhoneNumberUnformatted.Length != 10 || !CommonHelper.Instance.IsDigitsOnly(SecondaryPhoneNumberUnformatted))
                        {
                            validateMessages.Add("Secondary Phone (Be sure to include area code and use only digits).");
                        }
                    }

                    if (Official.SecondaryPhoneExtension.Length > 0)
                    {
                        if (!CommonHelper.Instance.IsDigitsOnly(Official.SecondaryPhoneExtension))
                        {
                            validateMessages.Add("Secondary Phone Extension. Be sure to use only digits.");
                        }

                        if (SecondaryPhoneNumberUnformatted.Length == 0)
                        {
                            validateMessages.Add("Secondary Phone Extension. Secondary Phone Number required for extension.");
                        }
                    }

                    if (Official.SelectedSecondaryPhoneTypeIndex >= 0 && SecondaryPhoneNumberUnformatted.Length == 0)
                    {
                        validateMessages.Add("Secondary Phone Type. Secondary Phone Number required for phone type.");
                    }

                    // Secondary email is optional; it is trimmed only for the format check, and
                    // the stored value keeps any surrounding spaces.
                    if (Official.SecondaryEmail != null && Official.SecondaryEmail.Length > 0)
                    {
                        if (!CommonHelper.Instance.ValidateEmailFormat(Official.SecondaryEmail.Trim()))
                        {
                            validateMessages.Add("Secondary Email (Invalid Format)");
                        }
                    }

                    // Custom field messages join the same list, so one alert reports form and
                    // custom field problems together.
                    validateMessages.AddRange(CustomFieldHelper.CustomFieldsValidate(customFieldsConfiguration));

                    // Example: two messages give the plural header, then each message on its own
                    // line, because each one is prefixed with a newline.
                    if (validateMessages.Count > 0)
                    {
                        StringBuilder messageToDisplay = new StringBuilder();

                        if (validateMessages.Count == 1)
                            messageToDisplay.Append("The following field is either incomplete or invalid:\n");
                        else
                            messageToDisplay.Append("The following fields are either incomplete or invalid:\n");

                        foreach (string message in validateMessages)
                            messageToDisplay.Append("\n" + message);

                        // Busy is cleared before the alert is awaited, so it reads false while the
                        // alert is open.
                        Busy = false;
                        await Application.Current.MainPage.DisplayAlert("Unable To Update Profile", messageToDisplay.ToString(), "OK");
                    }

                    // Reached only when nothing failed validation; otherwise the handler goes
                    // straight to restoring the type indexes.
                    if (validateMessages.Count == 0)
                    {

                        if (!string.IsNullOrWhiteSpace(PrimaryPhoneNumberUnformatted))
                        {
                            // The helpers derive Official's area code and number fields from the
                            // validated ten-digit string.
                            Official.PhoneAreaCode = CommonHelper.GetPhoneAreaCode(PrimaryPhoneNumberUnformatted);
                            Official.PhoneNumber = CommonHelper.GetPhoneNumber(PrimaryPhoneNumberUnformatted);

                            // Maps the shifted index to a type id: shifted index 0 gives type id
                            // 1, shifted index 2 gives 3.
                            if (Official.SelectedPrimaryPhoneTypeIndex == 0)
                                Official.PhoneTypeId = 1;
                            else
                                Official.PhoneTypeId = Official.SelectedPrimaryPhoneTypeIndex + 1;
                        }

                        if (!string.IsNullOrWhiteSpace(SecondaryPhoneNumberUnformatted))
                        {
                            Official.SecondaryPhoneAreaCode = CommonHelper.GetPhoneAreaCode(SecondaryPhoneNumberUnformatted);
                            Official.SecondaryPhoneNumber = CommonHelper.GetPhoneNumber(SecondaryPhoneNumberUnformatted);

                            if (Official.SelectedSecondaryPhoneTypeIndex == 0)
                                Official.SecondaryPhoneTypeId = 1;
                            else
                                Official.SecondaryPhoneTypeId = Official.SelectedSecondaryPhoneTypeIndex + 1;
                        }


                        // -1 means no state was selected, and State is then left as it was;
                        // otherwise the abbreviation at that position in States is stored.
                        if (Official.SelectedStateIndex != -1)
                            Official.State = States[Official.SelectedStateIndex];

                        // The catch blocks only record the failure kind and the exception; the
                        // switch after the try does the logging and alerts, with 0 meaning nothing
                        // failed, 1 unauthorized and 2 any other API error.
                        int errorType = 0;
                        Exception exception = null;

                        try
                        {
                            //default status
                            List<OfficialStatus> statuses = await ApiHelper.Instance.GetOfficialStatuses(Organization.OrganizationId);

                            // Takes the first status marked IsDefault; if none is marked, StatusId
                            // keeps its prior value.
                            foreach (OfficialStatus status in statuses)
                            {
                                if (status.IsDefault)
                                {
                                    Official.StatusId = status.Id;
                                    break;
                                }
                            }

                            // A non-positive id counts as a failed creation and is reported by the
                            // alert below without throwing.
                            int officialId = await ApiHelper.Instance.CreateOfficial(Official, Organization.OrganizationId);
                            // Busy is cleared as soon as creation returns, so the follow-up calls
                            // below run with Busy false.
                            Busy = false;

                            if (officialId > 0)
                            {
                                // These ids make the new official the active profile; they are
                                // written to storage by SavePropertiesAsync further down.
                                Application.Current.Properties["OrgId"] = Organization.OrganizationId;
                                Application.Current.Properties["OfficialId"] = officialId;

                                PostUpdateUserConnectionsRequest requestBody = new PostUpdateUserConnectionsRequest();
                                // Uses the official's primary email, which was prefilled from the
                                // user profile when the page appeared.
                                requestBody.Email = Official.PrimaryEmail;
                                await ApiHelper.Instance.UpdatePendingOfficialUserConnections(requestBody);

                                // A stored AssociatedOrgId above zero links the new official to
                                // that organization, and the key is then removed so it is not
                                // applied again; a key holding null or 0 is left in place.
                                if (Application.Current.Properties.ContainsKey("AssociatedOrgId"))
                                {
                                    if (Application.Current.Properties["AssociatedOrgId"] != null && (int)Application.Current.Properties["AssociatedOrgId"] > 0)
                                    {
                                        await ApiHelper.Instance.CreateOfficialAssociatedOrganization((int)Application.Current.Properties["AssociatedOrgId"]);
                                        Application.Current.Properties.Remove("AssociatedOrgId");
                                    }
                                }

                                // KeyId must be set before saving, since the constructor left it
                                // at 0.
                                customFieldsConfiguration.KeyId = officialId;
                                await CustomFieldHelper.CustomFieldsSaveData(customFieldsConfiguration);

                                ClientEnvironment clientEnvironment = new ClientEnvironment { App = "LanvoLin Officials", Platform = Xamarin.Forms.Device.RuntimePlatform, Version = Version.Plugin.CrossVersion.Current.Version };

                                await ApiHelper.Instance.PostLogonHistoryAsync(clientEnvironment);

                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("logon_success",
                                    new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });

                                Akavache.BlobCache.LocalMachine.InvalidateAll();

                                Application.Current.Properties["IsUserLoggedIn"] = true;

                                // Properties are persisted before the main page is replaced, so
                                // the ids and the logged-in flag are stored before the menu takes
                                // over.
                                await Application.Current.SavePropertiesAsync();
                                Xamarin.Forms.Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                            }
                            else
                                await Application.Current.MainPage.DisplayAlert("Unable To Create Profile", "There was an error while creating your profile.", "OK");
                        }
                        catch (ApiUnauthorizedException e)
                        {
                            Busy = false;
                            errorType = 1;
                            exception = e;
                        }
                        catch (ApiException e)
                        {
                            Busy = false;
                            errorType = 2;
                            exception = e;
                        }

                        // Case 1 logs, alerts and signs the user out; case 2 logs and shows the
                        // service error; 0 falls through with nothing to report.
                        switch (errorType)
                        {
                            case 1:
                                Dictionary<string, string> unauthorizedProperties = new Dictionary<string, string>
                                {
                                    { "User", CommonHelper.Instance.GetUserId().ToString() }
                                };
                                Crashes.TrackError(exception, unauthorizedProperties);

                                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);

                                CommonHelper.Instance.Logout();

                                break;
                            case 2:
                                Dictionary<string, string> errorProperties = new Dictionary<string, string>
                                {
                                    { "User", CommonHelper.Instance.GetUserId().ToString() }
                                };
                                Crashes.TrackError(exception, errorProperties);

                                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                                break;
                        }
                    }
                    // Undo the shift above, so a page left open after a failure keeps the chosen types.
                    Official.SelectedPrimaryPhoneTypeIndex += 1;
                    // This also runs after a validation failure, so each new press starts its
                    // shift from the positions the picker shows.
                    Official.SelectedSecondaryPhoneTypeIndex += 1;
                });
            }
        }
    }
}
