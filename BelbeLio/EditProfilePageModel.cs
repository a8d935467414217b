/*
 * Loads the signed-in official and their organization when the page appears, fills the state and
 * phone-type picker lists, and sets each picker's selected index from the stored values. The
 * update command checks phone, extension, email and custom-field input, writes the phone parts and
 * state back into Official, then sends Official and the custom fields to the API. ViewIsAppearing
 * must have set Official and States before the command runs, because the command reads Official
 * and indexes States without null checks. API failures are reported to App Center with the user
 * id, and an unauthorized response logs the user out.
 */
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Page model whose bindable properties raise PropertyChanged only when the new value differs
    /// from the old one, so the page refreshes only on real changes.
    /// </summary>
    public class EditProfilePageModel : FreshMvvm.FreshBasePageModel
    {
        #region "Variables"

        private Organization organization;
        public Organization Organization
        {
            get { return organization; }
            set
            {
                // Equals here is the static object.Equals, so two nulls count as equal and no
                // notification is raised.
                if (Equals(organization, value)) return;
                organization = value;
                RaisePropertyChanged("Organization");
            }
        }

        private Official official;
        public Official Official
        {
            get { return official; }
            set
            {
                if (Equals(official, value)) return;
                official = value;
                RaisePropertyChanged("Official");
            }
        }

        /// <summary>
        /// Built once in the constructor. The same instance is passed to CustomFieldsValidate and
        /// CustomFieldsSaveData, so both work with one set of keys.
        /// </summary>
        public CustomFieldConfiguration customFieldsConfiguration;

        private bool isSaving = false;
        /// <summary>
        /// Backed by isSaving. The update command sets it true at the start and false before each
        /// alert or navigation.
        /// </summary>
        public bool Ai
        {
            get { return isSaving; }
            set
            {
                if (isSaving == value)
                    return;

                isSaving = value;
                RaisePropertyChanged("Ai");
            }
        }

        private List<string> states;
        public List<string> States
        {
            get { return states; }
            set
            {
                // List<string> does not override Equals, so this is a reference check: assigning a
                // new list with the same items still raises PropertyChanged.
                if (Equals(states, value)) return;
                states = value;
                RaisePropertyChanged("States");
            }
        }

        private List<string> phoneTypes;
        public List<string> PhoneTypes
        {
            get { return phoneTypes; }
            set
            {
                if (Equals(phoneTypes, value)) return;
                phoneTypes = value;
                RaisePropertyChanged("PhoneTypes");
            }
        }

        private string primaryPhoneNumberUnformatted;
        /// <summary>
        /// The phone number as a single string, kept apart from Official. It is only split into
        /// area code and number when an update passes validation.
        /// </summary>
        public string PrimaryPhoneNumberUnformatted
        {
            get { return primaryPhoneNumberUnformatted; }
            set
            {
                if (string.Equals(primaryPhoneNumberUnformatted, value))
                    return;

                primaryPhoneNumberUnformatted = value;
                RaisePropertyChanged("PrimaryPhoneNumberUnformatted");
            }
        }

        private string secondaryPhoneNumberUnformatted;
        public string SecondaryPhoneNumberUnformatted
        {
            get { return secondaryPhoneNumberUnformatted; }
            set
            {
                if (string.Equals(secondaryPhoneNumberUnformatted, value))
                    return;

                secondaryPhoneNumberUnformatted = value;
                RaisePropertyChanged("SecondaryPhoneNumberUnformatted");
            }
        }

        #endregion        

        #region Parameter initializers        
        /// <summary>
        /// The ids are read from CommonHelper when the page model is constructed, not when the page
        /// appears, so they reflect whoever was signed in at that moment.
        /// </summary>
        public EditProfilePageModel()
        {
            customFieldsConfiguration = new CustomFieldConfiguration()
            {
                CategoryId = CustomFieldHelper.CustomFieldCategory.Officials,
                Enabled = true,
                IsPublicPage = true,
                KeyId = CommonHelper.Instance.GetOfficialId(),
                OrganizationId = CommonHelper.Instance.GetOrganizationId(),
                UserId = CommonHelper.Instance.GetUserId()
            };
        }
        #endregion

        #region Page model initializers
        /// <summary>
        /// async void override, so the base page model cannot await it. Official is fetched before
        /// Organization, and every later step dereferences both.
        /// </summary>
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            try
            {
                //Set data on display
                Official = await ApiHelper.Instance.GetCurrentOfficial();
                Organization = await ApiHelper.Instance.GetOfficialOrganization();

                // Defaults the state picker to the first entry. The organization's default state
                // and then the official's own state can each override this below.
                Official.SelectedStateIndex = 0;
                if (!string.IsNullOrEmpty(Organization.DefaultState))
                {
                    List<string> stateItems = new List<string>();
                    List<string> states = CommonHelper.Instance.GetStateItemList(false);
                    // If the default state appears more than once, the index ends on the last
                    // match, because the loop keeps going after a hit. stateItems ends up holding
                    // the same items in the same order as states.
                    for (int i = 0; i < states.Count; i++)
                    {
                        string state = states[i];
                        if (state.Equals(Organization.DefaultState))
                        {
                            Official.SelectedStateIndex = i;
                        }
                        stateItems.Add(state);
                    }
                    States = stateItems;
                }
                else
                {
                    States = CommonHelper.Instance.GetStateItemList(false);
                }
                // Phone types are loaded with true while states are loaded with false. The update
                // command's index shift and PhoneTypeId math below depend on the layout this list
                // comes back with.
                PhoneTypes = CommonHelper.Instance.GetPhoneTypesList(true);
                // Only an official with a positive Id has stored values to map back onto the
                // pickers. Otherwise the indexes keep the defaults set above.
                if (Official.Id > 0)
                {
                    if (Official.State != null)
                    {
                        // Runs after the organization default was applied, so a matching stored
                        // state wins over the default. If nothing matches, the default index
                        // stays.
                        for (int i = 0; i < States.Count; i++)
                        {
                            if (States[i].Equals(Official.State))
                            {
                                Official.SelectedStateIndex = i;
                            }
                        }
                    }
                    // The check uses PhoneUnformatted(), but the bound field gets
                    // PhoneUnformattedRaw(). If no PhoneTypes entry equals PhoneType,
                    // SelectedPrimaryPhoneTypeIndex keeps whatever value it already had.
                    if (!string.IsNullOrWhiteSpace(Official.PhoneUnformatted()))
                    {
                        PrimaryPhoneNumberUnformatted = Official.PhoneUnformattedRaw();
                        for (int i = 0; i < PhoneTypes.Count; i++)
                        {
                            if (PhoneTypes[i].Equals(Official.PhoneType))
                            {
                                Official.SelectedPrimaryPhoneTypeIndex = i;
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(Official.SecondaryPhoneUnformatted()))
                    {
                        SecondaryPhoneNumberUnformatted = Official.SecondaryPhoneUnformattedRaw();
                        for (int i = 0; i < PhoneTypes.Count; i++)
                        {
                            if (PhoneTypes[i].Equals(Official.SecondaryPhoneType))
                            {
                                Official.SelectedSecondaryPhoneTypeIndex = i;
                            }
                        }
                    }
                }
                // The pickers bound their indexes before the lists arrived; tell them once more.
                RaisePropertyChanged("Official");
            }
            catch (ApiUnauthorizedException aue)
            {
                // Unauthorized responses are logged with the user id, followed by an alert and
                // then Logout, in that order, so the user sees the message before being signed
                // out.
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(aue, properties);
                await App.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ex)
            {
                // Other API failures leave the page open with whatever data was set before the
                // failing call.
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ex, properties);
                await App.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }
        #endregion

        #region "Commands"
        /// <summary>
        /// The getter builds a new Command each time it is read, so the lambda captures no state of
        /// its own beyond this page model.
        /// </summary>
        public Command UpdateButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    // Raised before any validation. Each exit path below that shows an alert or
                    // pops the page sets it back to false first.
                    Ai = true;
                    List<string> validateMessages = new List<string>();

                    //Initialize empty strings if null
                    if (PrimaryPhoneNumberUnformatted == null) PrimaryPhoneNumberUnformatted = "";
                    if (SecondaryPhoneNumberUnformatted == null) SecondaryPhoneNumberUnformatted = "";
                    if (Official.PhoneExtension == null) Official.PhoneExtension = "";
                    if (Official.SecondaryPhoneExtension == null) Official.SecondaryPhoneExtension = "";

                    //Fix for drop down list
                    Official.SelectedPrimaryPhoneTypeIndex -= 1;
                    // Both type indexes stay shifted down by one until the last two lines of the
                    // command. All checks and PhoneTypeId values below therefore use the shifted
                    // numbers.
                    Official.SelectedSecondaryPhoneTypeIndex -= 1;

                    // An empty number is allowed. A non-empty one must be exactly 10 digits, so
                    // "5551234" (7 digits) or "555-123-4567" (contains dashes) is rejected.
                    if (PrimaryPhoneNumberUnformatted.Length > 0)
                    {
                        if (PrimaryPhoneNumberUnformatted.Length != 10 || !CommonHelper.Instance.IsDigitsOnly(PrimaryPhoneNumberUnformatted))
                        {
                            validateMessages.Add("Primary Phone Invalid (Be sure to include area code and use only digits).");
                        }
                    }

                    // An extension must be digits only, and it also needs a primary number. One
                    // bad extension can add both messages.
                    if (Official.PhoneExtension.Length > 0)
                    {
                        if (!CommonHelper.Instance.IsDigitsOnly(Official.PhoneExtension))
                        {
                            validateMessages.Add("Primary Phone Extension: Be sure to use only digits.");
                        }
                        if (PrimaryPhoneNumberUnformatted.Length == 0)
                        {
                            validateMessages.Add("Primary Phone Extension: Primary Phone Number required for extension.");
                        }
                    }

                    // After the shift, an index of 0 or above counts as a chosen type, and a chosen
                    // type needs a number.
                    if (Official.SelectedPrimaryPhoneTypeIndex >= 0 && PrimaryPhoneNumberUnformatted.Length == 0)
                    {
                        validateMessages.Add("Primary Phone Type: Primary Phone Number required for phone type.");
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
                            validateMessages.Add("Secondary Phone Extension: Be sure to use only digits.");
                        }
                        if (SecondaryPhoneNumberUnformatted.Length == 0)
                        {
                            validateMessages.Add("Secondary Phone Extension: Secondary Phone Number required for extension.");
                        }
                    }

                    if (Official.SelectedSecondaryPhoneTypeIndex >= 0 && SecondaryPhoneNumberUnformatted.Length == 0)
                    {
                        validateMessages.Add("Secondary Phone Type: Secondary Phone Number required for phone type.");
                    }

                    // Null or empty emails are skipped. Only trimmed, non-empty values go to
                    // ValidateEmailFormat, so surrounding spaces alone do not fail the check.
                    if (Official.PrimaryEmail != null && Official.PrimaryEmail.Length > 0)
                    {
                        if (!CommonHelper.Instance.ValidateEmailFormat(Official.PrimaryEmail.Trim()))
                        {
                            validateMessages.Add("Primary Email (Invalid Format)");
                        }
                    }

                    if (Official.SecondaryEmail != null && Official.SecondaryEmail.Length > 0)
                    {
                        if (!CommonHelper.Instance.ValidateEmailFormat(Official.SecondaryEmail.Trim()))
                        {
                            validateMessages.Add("Secondary Email (Invalid Format)");
                        }
                    }
                    // Custom-field messages are appended after the built-in ones, so they appear
                    // last in the alert.
                    validateMessages.AddRange(CustomFieldHelper.CustomFieldsValidate(customFieldsConfiguration));

                    if (validateMessages.Count > 0)
                    {
                        // Each message is prefixed with a newline, so the alert body starts with a
                        // blank line and lists one message per line.
                        StringBuilder messages = new StringBuilder();
                        foreach (string item in validateMessages)
                        {
                            messages.Append("\n" + item);
                        }                        
                        Ai = false;
                        await App.Current.MainPage.DisplayAlert("Unable To Update Profile", messages.ToString(), "OK");
                    }

                    // Mutually exclusive with the block above: the API is only called when no
                    // message at all was collected.
                    if (validateMessages.Count == 0)
                    {
                        //Check phone number for update.                            
                        if (!string.IsNullOrWhiteSpace(PrimaryPhoneNumberUnformatted))
                        {
                            // Only non-blank numbers overwrite the stored area code and number. A
                            // cleared field leaves the previous stored parts on Official as they
                            // were.
                            Official.PhoneAreaCode = CommonHelper.GetPhoneAreaCode(PrimaryPhoneNumberUnformatted);
                            Official.PhoneNumber = CommonHelper.GetPhoneNumber(PrimaryPhoneNumberUnformatted);
                            // Both branches give the shifted index plus one (0 gives 1). Example:
                            // picker index 3 is shifted to 2, and 2 + 1 stores PhoneTypeId 3.
                            // Picker index 0 is shifted to -1 and stores 0.
                            if (Official.SelectedPrimaryPhoneTypeIndex == 0)
                            {
                                Official.PhoneTypeId = 1;
                            }
                            else
                            {
                                Official.PhoneTypeId = Official.SelectedPrimaryPhoneTypeIndex + 1;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(SecondaryPhoneNumberUnformatted))
                        {
                            Official.SecondaryPhoneAreaCode = CommonHelper.GetPhoneAreaCode(SecondaryPhoneNumberUnformatted);
                            Official.SecondaryPhoneNumber = CommonHelper.GetPhoneNumber(SecondaryPhoneNumberUnformatted);
                            if (Official.SelectedSecondaryPhoneTypeIndex == 0)
                            {
                                Official.SecondaryPhoneTypeId = 1;
                            }
                            else
                            {
                                Official.SecondaryPhoneTypeId = Official.SelectedSecondaryPhoneTypeIndex + 1;
                            }
                        }

                        // Guards the States lookup for a picker with nothing selected (-1). Any
                        // other index is taken to be inside States.
                        if (Official.SelectedStateIndex != -1)
                        {
                            Official.State = States[Official.SelectedStateIndex];
                        }

                        try
                        {
                            // The returned flag is checked only after CustomFieldsSaveData has
                            // run. Custom fields are therefore saved even when PutOfficial reports
                            // failure, but not when it throws.
                            var success = await ApiHelper.Instance.PutOfficial(Official);

                            await CustomFieldHelper.CustomFieldsSaveData(customFieldsConfiguration);

                            Ai = false;
                            if (!success)
                            {
                                await App.Current.MainPage.DisplayAlert("Unable To Update Profile", "There was an error while updating your profile.", "OK");
                            }
                            else
                            {
                                // Only a successful put leaves the page. On failure the page stays
                                // open for another try.
                                await CoreMethods.PopPageModel(false, true);
                            }
                        }
                        catch (ApiUnauthorizedException aue)
                        {
                            // Same reporting and logout path as in ViewIsAppearing, but Ai is
                            // cleared before the alert so the page does not stay in its saving
                            // state.
                            var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                            Crashes.TrackError(aue, properties);
                            Ai = false;
                            await App.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                            CommonHelper.Instance.Logout();
                        }
                        catch (ApiException ex)
                        {
                            var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                            Crashes.TrackError(ex, properties);
                            Ai = false;
                            await App.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                        }
                    }
                    // Undo the shift above, so a page left open after a failure keeps the chosen types.
                    Official.SelectedPrimaryPhoneTypeIndex += 1;
                    // Runs on every path, whether validation failed, the API failed or the page
                    // was popped, so the indexes are back to picker values after each press.
                    Official.SelectedSecondaryPhoneTypeIndex += 1;
                });
            }
        }
        #endregion
    }
}
