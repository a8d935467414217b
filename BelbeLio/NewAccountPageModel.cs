/*
 * Collects the fields for a new account, checks them locally, posts them to the service and reads
 * the returned integer to choose the message. RegisterButtonPressed validates in order: all five
 * fields present, email format on the trimmed address, then the password check; the first failure
 * shows an alert and stops before any request. After the request, -1 and 0 keep the user here with
 * an explanation, while a positive id records a register event, shows the activation notice and
 * pops back to the previous page. Init fills the time zone choices the view binds to.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;


namespace BelbeLio
{
    public class NewAccountPageModel : FreshBasePageModel
    {
        public NewAccountPageModel()
        {
        }


        string _firstnameEntry;
        /// <summary>
        /// Like the other entry properties, an ordinal equality check skips the notification when
        /// the text is unchanged, including null to null, while a change only in letter case still
        /// notifies.
        /// </summary>
        public string FirstNameEntry
        {
            get
            {
                return _firstnameEntry;
            }
            set
            {
                if (string.Equals(_firstnameEntry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _firstnameEntry = value;
                    RaisePropertyChanged(nameof(FirstNameEntry));
                }
            }
        }

        string _lastnameEntry;
        public string LastNameEntry
        {
            get
            {
                return _lastnameEntry;
            }
            set
            {
                if (string.Equals(_lastnameEntry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _lastnameEntry = value;
                    RaisePropertyChanged(nameof(LastNameEntry));
                }
            }
        }

        string _emailentry;
        public string EmailEntry
        {
            get
            {
                return _emailentry;
            }
            set
            {
                if (string.Equals(_emailentry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _emailentry = value;
                    RaisePropertyChanged(nameof(EmailEntry));
                }
            }
        }

        string _passwordentry;
        public string PasswordEntry
        {
            get
            {
                return _passwordentry;
            }
            set
            {
                if (string.Equals(_passwordentry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _passwordentry = value;
                    RaisePropertyChanged(nameof(PasswordEntry));
                }
            }
        }

        string _timezoneentry;
        public string TimeZoneEntry
        {
            get
            {
                return _timezoneentry;
            }
            set
            {
                if (string.Equals(_timezoneentry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _timezoneentry = value;
                    RaisePropertyChanged(nameof(TimeZoneEntry));
                }
            }
        }

        List<string> _timezones;
        /// <summary>
        /// Filled by Init with seven fixed names; TimeZoneEntry receives the chosen one and is sent
        /// trimmed.
        /// </summary>
        public List<string> TimeZones
        {
            get
            {
                return _timezones;
            }
            set
            {
                if (object.Equals(_timezones, value))
                    return;

                _timezones = value;
                RaisePropertyChanged(nameof(TimeZones));
            }
        }

        bool _ai;
        /// <summary>
        /// True only while PostUserProfileAsync is outstanding; validation failures return before
        /// it is set.
        /// </summary>
        public bool Ai
        {
            get
            {
                return _ai;
            }
            set
            {
                if (_ai == value)
                    return;
                else
                {
                    _ai = value;
                    RaisePropertyChanged(nameof(Ai));
                }
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        /// <summary>
        /// initData is ignored; the list is rebuilt on each Init, replacing any previous one and
        /// raising the change.
        /// </summary>
        public override void Init(object initData)
        {
            TimeZones = new List<string>
            {
                "Pacific Standard Time",
                "Mountain Standard Time",
                "US Mountain Standard Time",
                "Central Standard Time",
                "Eastern Standard Time",
                "Alaskan Standard Time",
                "Hawaiian Standard Time"
            };
        }

        public Command RegisterButtonPressed
        {
            get
            {
                // Each read of RegisterButtonPressed returns a new Command; only ApiException from
                // the post is caught.
                return new Command(async () =>
                {
                    // Check for required fields
                    if (string.IsNullOrWhiteSpace(FirstNameEntry)
                        || string.IsNullOrWhiteSpace(LastNameEntry)
                        || string.IsNullOrWhiteSpace(EmailEntry)
                        || string.IsNullOrWhiteSpace(PasswordEntry)
                        || string.IsNullOrWhiteSpace(TimeZoneEntry))
                    {
                        // Whitespace-only input counts as missing, so a first name of "  " stops
                        // here.
                        await Application.Current.MainPage.DisplayAlert("Status", "Please complete all fields to register.", "OK");
                        return;
                    }

                    // Check for valid email
                    if (!CommonHelper.Instance.ValidateEmailFormat(EmailEntry.Trim()))
                    {
                        await Application.Current.MainPage.DisplayAlert("Status", "Invalid email address.", "OK");
                        return;
                    }

                    // Validation sees the password as typed, whereas the request below sends
                    // PasswordEntry.Trim(), so surrounding spaces reach this check but not the
                    // service.
                    if (!CommonHelper.Instance.ValidatePassword(PasswordEntry))
                    {
                        await Application.Current.MainPage.DisplayAlert("Status", "Invalid password. Your password must be at least 6 characters long, contain at least one alpha character and one numeric character. Special characters are not allowed.", "OK");
                        return;
                    }

                    Ai = true;

                    PostUserProfileRequest profile = new PostUserProfileRequest()
                    {
                        Email = EmailEntry.Trim(),
                        FirstName = FirstNameEntry.Trim(),
                        LastName = LastNameEntry.Trim(),
                        Password = PasswordEntry.Trim(),
                        TimeZone = TimeZoneEntry.Trim()
                    };

                    // Stays 0 when the post throws, but apiError is checked first, so that 0 is
                    // never read as an existing account.
                    int intUserId = 0;
                    bool apiError = false;

                    try
                    {
                        intUserId = await ApiHelper.Instance.PostUserProfileAsync(profile);
                    }
                    catch (ApiException ex)
                    {
                        Crashes.TrackError(ex);
                        apiError = true;
                    }

                    Ai = false;

                    if (apiError == true)
                    {
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                    else
                    {
                        // Outcomes by value: -1 is a service error, 0 a duplicate account, above 0
                        // the new user id; any other negative value matches no branch and the
                        // command ends without a message.
                        if (intUserId == -1)
                        {
                            await Application.Current.MainPage.DisplayAlert("Status", "Service error. Please try again.", "OK");
                            return;
                        }
                        else if (intUserId == 0)
                        {
                            await Application.Current.MainPage.DisplayAlert("Status", "Account already exists.  Please use forgot password function to reset your password and login.", "OK");
                            return;
                        }
                        else if (intUserId > 0)
                        {
                            // Track event in app center
                            Analytics.TrackEvent("register", new Dictionary<string, string>{
                                { "User", intUserId.ToString() }
                            });

                            await Application.Current.MainPage.DisplayAlert("Success", "In a few minutes, you will receive your \"Activate Your Account\" email. When you receive the email, click the \"Activate Your Account\" link in the email.  Afterwards, you will be able to log into your new account using this app.", "OK");
                            // Pops this page, not modal and animated, only after the success alert
                            // has been dismissed.
                            await CoreMethods.PopPageModel(false, true);
                        }
                    }
                });
            }
        }
    }
}
