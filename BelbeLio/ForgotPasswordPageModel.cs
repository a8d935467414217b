/*
 * Checks the entered email, sends a forgot-password request through ApiHelper and reports the
 * outcome in an alert. Only a successful send pops the page. While the request runs, Ai is true
 * and SubmitIsEnabled is false, and both are restored before any result alert.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using BelbeLio.Helpers;
using BelbeLio.Services;
using Microsoft.AppCenter.Crashes;


namespace BelbeLio
{
    /// <summary>
    /// Page model for requesting password reset instructions by email; on success it returns to
    /// the login page.
    /// </summary>
    public class ForgotPasswordPageModel : FreshBasePageModel
    {
        public ForgotPasswordPageModel()
        {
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
                // The comparison is ordinal, so a change in letter case alone still counts as a
                // new value and notifies.
                if (string.Equals(_emailentry, value, StringComparison.Ordinal))
                    return;
                else
                {
                    _emailentry = value;
                    RaisePropertyChanged(nameof(EmailEntry));
                }
            }
        }

        bool _ai;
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

        // Turned off while a request is being sent, so a second tap sends no duplicate.
        bool _submitIsEnabled = true;
        public bool SubmitIsEnabled
        {
            get
            {
                return _submitIsEnabled;
            }
            set
            {
                if (_submitIsEnabled == value)
                    return;
                else
                {
                    _submitIsEnabled = value;
                    RaisePropertyChanged(nameof(SubmitIsEnabled));
                }
            }
        }

        public Command SubmitButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    // Null, empty and whitespace-only entries stop here with no service call, so
                    // the Trim below never sees null.
                    if (string.IsNullOrWhiteSpace(EmailEntry))
                    {
                        await Application.Current.MainPage.DisplayAlert("Status", "Please enter your email address.", "OK");
                        return;
                    }

                    string email = EmailEntry.Trim();
                    if (!CommonHelper.Instance.ValidateEmailFormat(email))
                    {
                        await Application.Current.MainPage.DisplayAlert("Status", "Invalid email address.", "OK");
                        return;
                    }

                    Ai = true;
                    SubmitIsEnabled = false;

                    // Three outcomes follow: apiError when the service failed, sent true when
                    // ChangeAsync saw success, and sent false when the service refused the request
                    // with a 4xx.
                    bool sent = false;
                    bool apiError = false;

                    try
                    {
                        sent = await ApiHelper.Instance.PostForgotPasswordAsync(email);
                    }
                    catch (ApiException ex)
                    {
                        // Logged without a user property, unlike the page models used after
                        // sign-in.
                        Crashes.TrackError(ex);
                        apiError = true;
                    }

                    // Reset before any alert, so Ai is false and the button is enabled again while
                    // the message is on screen.
                    Ai = false;
                    SubmitIsEnabled = true;

                    if (apiError == true)
                    {
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                    else if (sent)
                    {
                        await Application.Current.MainPage.DisplayAlert("Success", "Password reset instructions have been sent to " + email + ".", "OK");
                        // Runs only after the user dismisses the success alert; it pops the page
                        // without the modal flag and with animation.
                        await CoreMethods.PopPageModel(false, true);
                    }
                    else
                    {
                        // The service knows no account with this email.
                        await Application.Current.MainPage.DisplayAlert("Status", "No account was found for this email address.", "OK");
                    }
                });
            }
        }
    }
}
