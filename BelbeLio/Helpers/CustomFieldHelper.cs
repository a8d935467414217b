/*
 * Builds a Xamarin.Forms input form for custom fields fetched from the server, checks the user's
 * entries and writes them back. A CustomFieldConfiguration carries the shared state.
 * CustomFieldsDataBind fills its DataSource, and CustomFieldsCreateStackLayout builds a
 * StackLayout whose controls bind to each field's CustomField object. CustomFieldsValidate reads
 * those bound properties, and CustomFieldsSaveData refetches the fields, copies the bound values
 * across by list position, and creates or updates each value through ApiHelper. The calls must run
 * in that order, because each one reads what an earlier one stored. API failures are logged to App
 * Center and shown in an alert, and an unauthorized response also logs the user out.
 */
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelbeLio.Helpers
{
    /// <summary>
    /// The private constructor leaves the one shared Instance, through which the static methods
    /// reach the instance method GetCustomFieldsByCategory.
    /// </summary>
    public sealed class CustomFieldHelper
    {
        private CustomFieldHelper() { }

        public static CustomFieldHelper Instance { get; } = new CustomFieldHelper();

        /// <summary>
        /// Stores the fetched list in config.DataSource, replacing any earlier list, and returns
        /// true when at least one field came back. After an API failure the list is empty, so
        /// DataSource becomes an empty list rather than null and the result is false.
        /// </summary>
        public static async Task<Boolean> CustomFieldsDataBind(CustomFieldConfiguration config)
        {
            var customFieldsAndValues = await Instance.GetCustomFieldsByCategory(config.OrganizationId, config.CategoryId, config.SubCategoryId, config.KeyId, config.SubKeyId);
            config.DataSource = customFieldsAndValues;

            if (customFieldsAndValues.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the server's fields for the given category and keys, each paired with its stored
        /// value. An unauthorized or other API exception is logged with the current user id, shown
        /// in an alert and turned into an empty list. Any other exception type propagates to the
        /// caller.
        /// </summary>
        public async Task<List<CustomFieldAndValue>> GetCustomFieldsByCategory(int organizationId, int customFieldCategoryId, int customFieldSubCategoryId, int keyId, int subKeyId)
        {
            try
            {
                var response = await ApiHelper.Instance.GetCustomFieldsByCategory(organizationId, customFieldCategoryId, customFieldSubCategoryId, keyId, subKeyId);

                return response;
            }
            catch (ApiUnauthorizedException unauthorizedException)
            {
                var properties = new Dictionary<string, string>
{
{ "User", CommonHelper.Instance.GetUserId().ToString() },
};
                Microsoft.AppCenter.Crashes.Crashes.TrackError(unauthorizedException, properties);
                // The alert is awaited before Logout, so the user has dismissed the message before
                // the logout runs.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);

                CommonHelper.Instance.Logout();
            }
            catch (ApiException apiException)
            {
                var properties = new Dictionary<string, string>
{
{ "User", CommonHelper.Instance.GetUserId().ToString() },
};
                Microsoft.AppCenter.Crashes.Crashes.TrackError(apiException, properties);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
            // Reached only after one of the catch blocks ran, so callers get an empty list instead
            // of null.
            return new List<CustomFieldAndValue>();
        }

        public static class CustomFieldCategory
        {
            public const int None = 0;
            public const int Account = 1;
            public const int Parent = 2;
            public const int Player = 3;
            public const int Roster = 4;
            public const int Location = 5;
            public const int Officials = 6;
            public const int OfficialGameReport = 7;
            public const int Team = 8;
            public const int InternalEnrollment = 9;
            public const int MasterTeam = 10;
            public const int AutoCoachScoring = 11;
            public const int Facility = 12;
            public const int InternalReservation = 13;
        }

        /// <summary>
        /// Every type check in this class compares CustomField.CustomFieldTypeId against these ids.
        /// A File field, or any id not listed, gets a name label but no input control, and it fails
        /// validation when required.
        /// </summary>
        public static class CustomFieldType
        {
            public const int DropDownList = 1;
            public const int TextBox = 2;
            public const int MultiLineTextBox = 3;
            public const int CheckBox = 4;
            public const int Date = 5;
            public const int Email = 6;
            public const int File = 7;
            public const int Time = 8;
        }

        /// <summary>
        /// Values of CustomField.PublicAccessTypeId. Hidden fields are never shown, and ReadOnly
        /// fields appear as plain text. Only Editable fields are validated, read back and saved,
        /// and only while config.Enabled is true.
        /// </summary>
        public static class PublicAccessType
        {
            public const int Hidden = 1;
            public const int ReadOnly = 2;
            public const int Editable = 3;
        }

        /// <summary>
        /// Holds the same numbers as CustomFieldType; the methods in this class compare against
        /// CustomFieldType.
        /// </summary>
        public static class FieldTypes
        {
            public const int DROP_DOWN_LIST = 1;
            public const int TEXT = 2;
            public const int MULTILINE_TEXT = 3;
            public const int CHECKBOX = 4;
            public const int DATE = 5;
            public const int EMAIL = 6;
            public const int FILE = 7;
            public const int TIME = 8;
        }

        /// <summary>
        /// Adds to config.StackLayout, in DataSource order, a bold name label plus either a
        /// read-only text view or an input control for each visible field. Input controls bind to
        /// properties of the field's own CustomField. CustomFieldsValidate and
        /// CustomFieldsGetItemValues later read the user's entries from those properties. The
        /// method returns true in every case.
        /// </summary>
        public static bool CustomFieldsCreateStackLayout(CustomFieldConfiguration config)
        {
            // A new layout is made only when there are fields. With an empty DataSource the loop
            // does nothing and config.StackLayout keeps whatever it held before.
            if (config.DataSource.Count > 0)
            {
                config.StackLayout = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand, Spacing = 15 };
            }

            foreach (CustomFieldAndValue customFieldAndValueObj in config.DataSource)
            {
                // A field with no stored value shows as empty text. The date and time branches
                // below turn that into the current date or time.
                String itemValue = String.Empty;

                if (customFieldAndValueObj.CustomFieldValue != null)
                {
                    itemValue = customFieldAndValueObj.CustomFieldValue.ItemValue;
                }

                // Hidden fields get no label or control, and their stored value is not displayed.
                if (customFieldAndValueObj.CustomField.PublicAccessTypeId != PublicAccessType.Hidden)
                {
                    // With HideReadOnly set, ReadOnly fields are skipped entirely as well, so only
                    // Editable fields appear.
                    if (!config.HideReadOnly || customFieldAndValueObj.CustomField.PublicAccessTypeId != PublicAccessType.ReadOnly)
                    {
                        Label label = new Label() { FontAttributes = FontAttributes.Bold };
                        String requiredIndicator = "";
                        // The asterisk marks required fields only when the form is editable. The
                        // picker title below copies the label text, asterisk included.
                        if (customFieldAndValueObj.CustomField.IsRequired && config.Enabled)
                        {
                            requiredIndicator = " *";
                        }
                        label.Text = customFieldAndValueObj.CustomField.FieldName + requiredIndicator;
                        config.StackLayout.Children.Add(label);

                        // When the form is disabled, even Editable fields take this path, so their
                        // value shows as plain text and no bindings are made.
                        if (customFieldAndValueObj.CustomField.PublicAccessTypeId == PublicAccessType.ReadOnly || !config.Enabled)
                        {
                            Label valueLabel = new Label();

                            valueLabel.Text = itemValue;

                            config.StackLayout.Children.Add(valueLabel);

                            if (!string.IsNullOrWhiteSpace(customFieldAndValueObj.CustomField.SideDescription))
                            {
                                Label sideLabel = new Label() { FontSize = 10 };

                                sideLabel.Text = customFieldAndValueObj.CustomField.SideDescription;

                                config.StackLayout.Children.Add(sideLabel);
                            }
                        }
                        else
                        {
                            //dropdown or combo box
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.DropDownList)
                            {
                                Picker pickerControl = new Picker();

                                pickerControl.Title = label.Text;

                                // The picker lists CustomFieldListItems by their ItemValueValue
                                // and writes the user's choice to SelectedCustomFieldItem through
                                // the binding.
                                pickerControl.BindingContext = customFieldAndValueObj.CustomField;
                                pickerControl.SetBinding(Picker.ItemsSourceProperty, "CustomFieldListItems");
                                pickerControl.ItemDisplayBinding = new Binding("ItemValueValue");
                                pickerControl.SetBinding(Picker.SelectedItemProperty, "SelectedCustomFieldItem");

                                // The stored value is text, so the matching list item is found by
                                // comparing ItemValueValue. With no match nothing is selected, and
                                // a required list then fails validation until the user picks an
                                // item.
                                if (customFieldAndValueObj.CustomFieldValue != null)
                                {
                                    foreach (CustomFieldListItem listItem in customFieldAndValueObj.CustomField.CustomFieldListItems)
                                    {
                                        if (listItem.ItemValueValue.Equals(customFieldAndValueObj.CustomFieldValue.ItemValue))
                                        {
                                            pickerControl.SelectedItem = listItem;
                                            break;
                                        }
                                    }
                                }
                                config.StackLayout.Children.Add(pickerControl);
                            }

                            //text or numeric field  
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.TextBox)
                            {
                                Telerik.XamarinForms.Input.RadEntry radEntry = new Telerik.XamarinForms.Input.RadEntry
                                {
                                    BindingContext = customFieldAndValueObj.CustomField
                                };
                                radEntry.SetBinding(Telerik.XamarinForms.Input.RadEntry.TextProperty, "TextFieldEntry");
                                // Text is set after the binding, so the control starts with the
                                // stored value.
                                radEntry.Text = itemValue;
                                config.StackLayout.Children.Add(radEntry);
                            }

                            //checkbox
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.CheckBox)
                            {
                                Switch switchControl = new Switch
                                {
                                    BindingContext = customFieldAndValueObj.CustomField
                                };
                                switchControl.SetBinding(Switch.IsToggledProperty, "SelectedCheckBoxValue");

                                // Convert.ToBoolean accepts only "True" or "False" text in any
                                // letter case, the form bool.ToString produces in
                                // CustomFieldsGetItemValues. An empty value leaves the switch off.
                                if (!String.IsNullOrEmpty(itemValue))
                                {
                                    switchControl.IsToggled = Convert.ToBoolean(itemValue);
                                }
                                config.StackLayout.Children.Add(switchControl);

                                // The checkbox adds its side description here, directly under the
                                // switch, which is why the shared side-description step at the end
                                // skips checkboxes.
                                if (!string.IsNullOrWhiteSpace(customFieldAndValueObj.CustomField.SideDescription))
                                {
                                    Label sideLabel = new Label() { FontSize = 10 };

                                    sideLabel.Text = customFieldAndValueObj.CustomField.SideDescription;

                                    config.StackLayout.Children.Add(sideLabel);
                                }
                            }

                            //description or multi line
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.MultiLineTextBox)
                            {
                                Editor editor = new Editor { HeightRequest = 100, BackgroundColor = Color.Transparent };
                                editor.BindingContext = customFieldAndValueObj.CustomField;
                                editor.SetBinding(Editor.TextProperty, "TextFieldEntry");
                                // Editor.Text binds two-way by default, so assigning it after
                                // SetBinding also copies the stored value into TextFieldEntry.
                                editor.Text = itemValue;
                                config.StackLayout.Children.Add(editor);
                            }

                            //date
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Date)
                            {
                                DatePicker datePicker = new DatePicker();
                                datePicker.BindingContext = customFieldAndValueObj.CustomField;
                                datePicker.SetBinding(DatePicker.DateProperty, "SelectedDateTime");

                                // Convert.ToDateTime parses with the current culture. An empty
                                // value starts the picker at the current date. The two-way
                                // DatePicker.Date binding then puts that date into
                                // SelectedDateTime, so it is saved if left unchanged.
                                if (itemValue.Length > 0)
                                {
                                    datePicker.Date = Convert.ToDateTime(itemValue);
                                }
                                else
                                {
                                    datePicker.Date = DateTime.Now;
                                }

                                config.StackLayout.Children.Add(datePicker);
                            }

                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Email)
                            {
                                // Uses the same binding as the text box, with an email keyboard
                                // and a watermark. The address format is checked later in
                                // CustomFieldsValidate.
                                Telerik.XamarinForms.Input.RadEntry radEntry = new Telerik.XamarinForms.Input.RadEntry()
                                {
                                    WatermarkText = "email",
                                    Keyboard = Keyboard.Email,
                                    BindingContext = customFieldAndValueObj.CustomField
                                };
                                radEntry.SetBinding(Telerik.XamarinForms.Input.RadEntry.TextProperty, "TextFieldEntry");
                                radEntry.Text = itemValue;
                                config.StackLayout.Children.Add(radEntry);
                            }

                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Time)
                            {
                                TimePicker timePicker = new TimePicker();

                                timePicker.BindingContext = customFieldAndValueObj.CustomField;
                                timePicker.SetBinding(TimePicker.TimeProperty, "SelectedTime");

                                // Text equal to this literal is treated like an empty value and
                                // replaced by the current time. Otherwise only the time of day of
                                // the parsed value is kept; for example, a stored value whose time
                                // part is 2:30 PM sets the picker to 14:30.
                                if (itemValue.Length > 0 && !itemValue.Equals("1/1/0001 12:00:00 AM"))
                                {
                                    timePicker.Time = Convert.ToDateTime(itemValue).TimeOfDay;
                                }
                                else
                                {
                                    timePicker.Time = DateTime.Now.TimeOfDay;
                                }

                                config.StackLayout.Children.Add(timePicker);
                            }

                            // Every other type, including File and unknown ids, adds its side
                            // description after its control here. Checkboxes already added theirs
                            // under the switch.
                            if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.CheckBox)
                            {
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(customFieldAndValueObj.CustomField.SideDescription))
                                {
                                    Label sideLabel = new Label() { FontSize = 10 };

                                    sideLabel.Text = customFieldAndValueObj.CustomField.SideDescription;

                                    config.StackLayout.Children.Add(sideLabel);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one message per problem, in DataSource order; an empty list means the entries
        /// can be saved. Nothing is checked when config.Enabled is false, or for fields that are
        /// not Editable, since those were shown only as text.
        /// </summary>
        public static List<String> CustomFieldsValidate(CustomFieldConfiguration config)
        {
            List<String> validationError = new List<String>();

            foreach (CustomFieldAndValue customFieldAndValueObj in config.DataSource)
            {
                if (config.Enabled && customFieldAndValueObj.CustomField.PublicAccessTypeId == PublicAccessType.Editable)
                {
                    // Required checks read the values the bound controls wrote into CustomField.
                    // For example, a required checkbox named Waiver left off adds "Please check
                    // the Waiver checkbox."
                    if (customFieldAndValueObj.CustomField.IsRequired)
                    {
                        //checkbox
                        if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.CheckBox)
                        {
                            if (customFieldAndValueObj.CustomField.SelectedCheckBoxValue == false)
                            {
                                validationError.Add("Please check the " + customFieldAndValueObj.CustomField.FieldName + " checkbox.");
                            }
                        }
                        else if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.DropDownList)
                        {
                            if (customFieldAndValueObj.CustomField.SelectedCustomFieldItem == null)
                            {
                                validationError.Add("Please select a value from the " + customFieldAndValueObj.CustomField.FieldName + " list.");
                            }
                        }
                        else if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.TextBox ||
                            customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.MultiLineTextBox ||
                            customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Email)
                        {
                            // Null and empty both count as missing.
                            if (customFieldAndValueObj.CustomField.TextFieldEntry == null ||
                                customFieldAndValueObj.CustomField.TextFieldEntry.Length == 0)
                            {
                                validationError.Add("The " + customFieldAndValueObj.CustomField.FieldName + " field is required.");
                            }
                        }
                        else if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Date
                            || customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Time
                            || customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Email)
                        {
                            //dates and times always have a value
                        }
                        else
                        {
                            // A required field of any other type id, such as File, cannot be
                            // filled in on this form. Each one adds this message, which blocks
                            // saving.
                            validationError.Add("Your organization has a required field that the mobile app does not support. Please complete this form on our desktop site.");//unknown required field type
                        }
                    }

                    // The format check runs for every Editable email field, required or not, but
                    // only when something was entered.
                    if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Email)
                    {
                        String emailString = customFieldAndValueObj.CustomField.TextFieldEntry;

                        if (customFieldAndValueObj.CustomField.TextFieldEntry != null
                            && customFieldAndValueObj.CustomField.TextFieldEntry.Length > 0 && !CommonHelper.Instance.ValidateEmailFormat(emailString))
                        {
                            validationError.Add("The format of " + customFieldAndValueObj.CustomField.FieldName + " does not appear to be correct.  Look at it again and make sure you have entered it correctly.");
                        }
                    }
                }
            }
            return validationError;
        }

        /// <summary>
        /// Saves the entries of Editable fields when config.Enabled is true. Values with a server
        /// Id above zero are updated; the others are created, and the returned Id is stored on the
        /// refetched list entry. Each field has its own try block, so a failed call is reported and
        /// the loop moves on to the next field. The refetched list is not written back to
        /// config.DataSource.
        /// </summary>
        public static async Task CustomFieldsSaveData(CustomFieldConfiguration config)
        {
            // The list comes from a fresh server fetch with the on-screen entries copied in, so
            // every Editable field here has a non-null CustomFieldValue.
            List<CustomFieldAndValue> customFieldsAndValuesNew = await CustomFieldsGetItemValues(config);

            foreach (CustomFieldAndValue customFieldAndValueObj in customFieldsAndValuesNew)
            {
                if (config.Enabled && customFieldAndValueObj.CustomField.PublicAccessTypeId == PublicAccessType.Editable)
                {
                    Boolean addCustomFieldValue = false;

                    if (customFieldAndValueObj.CustomFieldValue.Id > 0)
                    {
                        addCustomFieldValue = false;
                    }
                    else
                    {
                        addCustomFieldValue = true;
                    }

                    try
                    {
                        if (addCustomFieldValue)
                        {
                            PostCustomFieldValue customFieldValuePost = new PostCustomFieldValue();

                            CustomFieldValue customFieldValue = new CustomFieldValue();

                            if (customFieldAndValueObj.CustomFieldValue != null)
                            {
                                // Reuses the value object that CustomFieldsGetItemValues set up,
                                // so the assignments below update that same object in place.
                                customFieldValue = customFieldAndValueObj.CustomFieldValue;
                            }

                            customFieldValuePost.ItemValue = customFieldAndValueObj.CustomFieldValue.ItemValue;
                            customFieldValuePost.CustomFieldId = customFieldAndValueObj.CustomField.Id;
                            customFieldValuePost.KeyId = config.KeyId;
                            customFieldValuePost.SubKeyId = config.SubKeyId;

                            customFieldValue.ItemValue = customFieldAndValueObj.CustomFieldValue.ItemValue;
                            customFieldValue.CustomFieldId = customFieldAndValueObj.CustomField.Id;
                            customFieldValue.KeyId = config.KeyId;
                            customFieldValue.SubKeyId = config.SubKeyId;

                            // Only the new record's Id comes back from the API; the other members
                            // were filled locally just above.
                            customFieldValue.Id = await ApiHelper.Instance.CreateCustomFieldValue(customFieldValuePost);
                            customFieldAndValueObj.CustomFieldValue = customFieldValue;
                        }
                        else
                        {
                            PostCustomFieldValue postCustomFieldValue = new PostCustomFieldValue();
                            postCustomFieldValue.ItemValue = customFieldAndValueObj.CustomFieldValue.ItemValue;
                            postCustomFieldValue.CustomFieldId = customFieldAndValueObj.CustomField.Id;
                            postCustomFieldValue.KeyId = config.KeyId;
                            postCustomFieldValue.SubKeyId = config.SubKeyId;
                            postCustomFieldValue.Id = customFieldAndValueObj.CustomFieldValue.Id;
                            // Updates also send back the FileName and StorageItemId from the
                            // refetched value, which this form never edits.
                            postCustomFieldValue.FileName = customFieldAndValueObj.CustomFieldValue.FileName;
                            postCustomFieldValue.StorageItemId = customFieldAndValueObj.CustomFieldValue.StorageItemId;
                            await ApiHelper.Instance.UpdateCustomFieldValue(postCustomFieldValue);
                        }
                    }
                    catch (ApiUnauthorizedException unauthorizedException)
                    {
                        var properties = new Dictionary<string, string>
{
{ "User", CommonHelper.Instance.GetUserId().ToString() },
};
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(unauthorizedException, properties);
                        // As in GetCustomFieldsByCategory, the alert is awaited before Logout
                        // runs.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);

                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException apiException)
                    {
                        var properties = new Dictionary<string, string>
{
{ "User", CommonHelper.Instance.GetUserId().ToString() },
};
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiException, properties);
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the fields again. For each Editable field, while config.Enabled is true, it
        /// replaces ItemValue with the text form of the entry held by the matching CustomField in
        /// config.DataSource. The match is by list position, so it relies on the server returning
        /// the same fields in the same order as when DataSource was bound. Fields that are not
        /// Editable keep the server's values.
        /// </summary>
        public static async Task<List<CustomFieldAndValue>> CustomFieldsGetItemValues(CustomFieldConfiguration config)
        {
            List<CustomFieldAndValue> customFieldsAndValuesNew = await Instance.GetCustomFieldsByCategory(config.OrganizationId, config.CategoryId, config.SubCategoryId, config.KeyId, config.SubKeyId);

            for (int x = 0; x < customFieldsAndValuesNew.Count; x++)
            {
                CustomFieldAndValue customFieldAndValueObj = customFieldsAndValuesNew[x];

                if (config.Enabled && customFieldAndValueObj.CustomField.PublicAccessTypeId == PublicAccessType.Editable)
                {
                    // A field with no stored value gets a new CustomFieldValue, so there is an
                    // object to fill here and in CustomFieldsSaveData.
                    if (customFieldAndValueObj.CustomFieldValue == null)
                    {
                        customFieldAndValueObj.CustomFieldValue = new CustomFieldValue();
                    }

                    if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.DropDownList)
                    {
                        // A list with no selection is saved as an empty string, not null.
                        if (config.DataSource[x].CustomField.SelectedCustomFieldItem == null)
                        {
                            customFieldAndValueObj.CustomFieldValue.ItemValue = string.Empty;
                        }
                        else
                        {
                            customFieldAndValueObj.CustomFieldValue.ItemValue = config.DataSource[x].CustomField.SelectedCustomFieldItem.ItemValueValue;
                        }
                    }
                    else if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.TextBox ||
                        customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.MultiLineTextBox ||
                        customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Email)
                    {
                        // Text, multi-line and email entries are copied exactly as held in
                        // TextFieldEntry.
                        customFieldAndValueObj.CustomFieldValue.ItemValue = config.DataSource[x].CustomField.TextFieldEntry;
                    }
                    //date
                    if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Date)
                    {
                        // ToString formats with the current culture, the same culture
                        // Convert.ToDateTime reads with when the form is built again.
                        customFieldAndValueObj.CustomFieldValue.ItemValue = config.DataSource[x].CustomField.SelectedDateTime.ToString();
                    }
                    //checkbox
                    if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.CheckBox)
                    {
                        customFieldAndValueObj.CustomFieldValue.ItemValue = config.DataSource[x].CustomField.SelectedCheckBoxValue.ToString();
                    }
                    //time
                    if (customFieldAndValueObj.CustomField.CustomFieldTypeId == CustomFieldType.Time)
                    {
                        // The picked time is added to midnight today; a time of 14:30 becomes
                        // today at 2:30 PM before being written as text. When the form is built
                        // again, the layout code keeps only the time of day.
                        DateTime d = DateTime.Today + config.DataSource[x].CustomField.SelectedTime;
                        customFieldAndValueObj.CustomFieldValue.ItemValue = d.ToString();
                    }
                }
            }

            return customFieldsAndValuesNew;
        }
    }
}
