/*
 * Drives the sign-in screen: the bound email and password fields feed LoginButtonPressed, which
 * checks the credentials through ApiHelper, stores the user's id, email and ICalUrl in
 * Application.Current.Properties and the credentials in secure storage, then routes by how many
 * organizations and officials the account has. One organization with one official goes straight to
 * the menu page. One organization with zero or several officials pushes
 * LoginSelectProfilePageModel, several organizations push LoginSelectOrgPageModel, and none leads
 * to the self-registration code page. Each appearance of the view clears secure storage first, so
 * entries written by an earlier login are gone before a new attempt.
 */
using System;
using Xamarin.Forms;
using FreshMvvm;
using BelbeLio.Services;
using BelbeLio.Models;
using System.Linq;
using System.Collections.Generic;
using Version.Plugin;
using Syncfusion.XForms.MaskedEdit;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using BelbeLio.Helpers;


namespace BelbeLio
{
    public class LoginPageModel : FreshBasePageModel
    {
        public LoginPageModel()
        {
        }

        string _emailentry;
        /// <summary>
        /// Ordinal comparison means a change only in letter case still counts as new text and
        /// raises the notification, while an identical value, including null to null, raises
        /// nothing.
        /// </summary>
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
        /// <summary>
        /// Bound password text; the login command resets it to empty after every attempt, whatever
        /// the outcome.
        /// </summary>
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



       

        bool _ai;
        /// <summary>
        /// True only while the profile request of LoginButtonPressed is outstanding; the later
        /// organization and official calls run with it false.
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

        /// <summary>
        /// Runs on every appearance, including a return from pages pushed by the login command, and
        /// awaits RemoveAll after the base call, so the email and password written to secure
        /// storage during a login are cleared whenever this page comes back into view.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Remove keys
            await BelbeLio.Helpers.SecureStorageHelper.Instance.RemoveAll();
        }

        /// <summary>
        /// Each read of this property builds a new Command whose async body runs the whole login
        /// flow; only ApiException is caught, at two points: around the profile request and around
        /// the organization and official lookups.
        /// </summary>
        public Command LoginButtonPressed
        {
            get
            {
                return new Command(async () =>
                {

                    // Null with apiError still false is what the final else branch treats as bad
                    // credentials, which also covers the case where a field is blank and no
                    // request is made.
                    UserProfile responseUser = null;
                    bool apiError = false;

                    if (!string.IsNullOrWhiteSpace(EmailEntry) && !string.IsNullOrWhiteSpace(PasswordEntry))
                    {

                        Ai = true;

                        // Set api headers
                        ApiHelper.Instance.SetAuthenticationHeaderValue(EmailEntry, PasswordEntry);

                        try
                        {
                            // Verify login with api
                            responseUser = await ApiHelper.Instance.GetUserProfileAsync();

                        }
                        catch (ApiException ex)
                        {
                            Crashes.TrackError(ex);
                            apiError = true;
                        }

                        // Reached on both success and ApiException, since the catch does not
                        // rethrow.
                        Ai = false;

                    }

                    // The order of checks matters: an API failure also leaves responseUser null,
                    // so it must be tested before the null check that stands for rejected
                    // credentials.
                    if (apiError == true)
                    {
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                    else if (responseUser != null)
                    {
                        // Any StatusId other than 1 takes the else branch below, which treats the
                        // account as not active, resets the stored login state and shows that
                        // alert.
                        if (responseUser.StatusId == 1)
                        {
                            // Save login credentials; the password is kept in secure storage only
                            Application.Current.Properties["UserId"] = responseUser.Id;
                            // These values live only in memory until SavePropertiesAsync, which
                            // this method calls solely on the single-organization, single-official
                            // path.
                            Application.Current.Properties["Email"] = EmailEntry;
                            Application.Current.Properties["ICalUrl"] = responseUser.ICalUrl;

                            // Try storing password
                            await SecureStorageHelper.Instance.SetAsync("Email", EmailEntry);
                            // Stored before the official lookups, so even if they fail or lead to
                            // a picker page, the credentials stay in secure storage until this
                            // view appears again and ViewIsAppearing removes them.
                            await SecureStorageHelper.Instance.SetAsync("Password", PasswordEntry);

                            // Validate official
                            try
                            {
                                // Get the list of associated organizations
                                List<Organization> organizations = await ApiHelper.Instance.GetOfficialOrganizations();

                                // Exactly one organization: its id is stored and its officials
                                // fetched; two or more hand the whole list to the organization
                                // picker; an empty list leads to the self-registration code page.
                                if (organizations.Count == 1)
                                {
                                    // If exactly one found, save the org id

                                    Application.Current.Properties["OrgId"] = organizations[0].OrganizationId;

                                    // Retrieve the official profiles list from the one org
                                    List<Official> officials = await ApiHelper.Instance.GetOfficialsByOrganization(organizations[0].OrganizationId);

                                    // Only a single official completes the login here; zero or
                                    // several fall to the else branch, which pushes the profile
                                    // picker with that list, possibly empty.
                                    if (officials.Count == 1)
                                    {
                                        // If exactly one found, save the official id

                                        // Update client metrics for login event
                                        ClientEnvironment ce = new ClientEnvironment()
                                        {
                                            App = "LanvoLin Officials",
                                            Platform = Device.RuntimePlatform,
                                            Version = CrossVersion.Current.Version
                                        };
                                        // Posted before IsUserLoggedIn is set; an ApiException
                                        // here skips the rest of the branch and ends in the
                                        // service error alert, with no navigation.
                                        await ApiHelper.Instance.PostLogonHistoryAsync(ce);

                                        // Track event in app center
                                        Analytics.TrackEvent("logon_success", new Dictionary<string, string>{
                                            { "User", responseUser.Id.ToString() }
                                        });

                                        // Clear last event cache on login
                                        Akavache.BlobCache.LocalMachine.InvalidateAll();

                                        // Move to home view if single official found
                                        Application.Current.Properties["IsUserLoggedIn"] = true;
                                        // Saved together with IsUserLoggedIn by the
                                        // SavePropertiesAsync call below, which also writes the
                                        // UserId, Email, ICalUrl and OrgId set earlier in this
                                        // branch.
                                        Application.Current.Properties["OfficialId"] = officials[0].Id;
                                        await Application.Current.SavePropertiesAsync();

                                        // Set to previous master page
                                        Application.Current.MainPage = CommonHelper.Instance.GetMenu();
                                    }
                                    else
                                    {
                                        Application.Current.Properties["UserId"] = responseUser.Id;

                                        // if organization allows multiple officials per email, use official's organization instead

                                        if ( (organizations[0].OfficialsModuleMode != null) && organizations[0].OfficialsModuleMode.Equals("M") )
                                        {
                                            // Loop each official to retrieve
                                            foreach(var official in officials)
                                            {
                                                // One request per official, awaited in turn, so N
                                                // officials cost N sequential calls; an ApiException
                                                // on any of them abandons the loop and no picker is
                                                // shown.
                                                List<Organization> associatedOrganizations = await ApiHelper.Instance.GetOfficialAssociatedOrganizations(official.Id);

                                                // Example: when an official's lookup returns
                                                // organizations [X, Y], the name of X is used; an
                                                // empty result falls back to the name of the
                                                // account's single organization.
                                                if ( associatedOrganizations.Count > 0 )
                                                {
                                                    // There should be 1 organization for the official profile, but in case the official is registered less buggy as compared to duplicating the official records:

                                                    official.OrganizationName = associatedOrganizations[0].OrganizationName;
                                                }
                                                else
                                                {
                                                    // default to the one organization for the email account

                                                    official.OrganizationName = organizations[0].OrganizationName;
                                                }
                                            }
                                        }

                                        // Go to the multiple official profile selection
                                        await CoreMethods.PushPageModel<LoginSelectProfilePageModel>(officials, false, true);
                                    }
                                }
                                else if (organizations.Count > 1)
                                {
                                    // Show the multiple organization selection page
                                    await CoreMethods.PushPageModel<LoginSelectOrgPageModel>(organizations, false, true);
                                }
                                else
                                {

                                    // Shown only when the official organization list is empty; the
                                    // code page is pushed after the alert is dismissed.
                                    await Application.Current.MainPage.DisplayAlert("No Official Account Found", "Account is not registered as an official in any organizations. If you have a self-registration code, you may enter it on the next page.", "OK");
                                    await CoreMethods.PushPageModel<SelfRegistrationCodePageModel>(true);
                                }
                            }
                            catch (ApiException ex)
                            {
                                // Track error in app center
                                Crashes.TrackError(ex);

                                // Covers ApiException from any organization or official call in
                                // this block; the UserId, Email and ICalUrl already put in
                                // Properties and the secure storage entries are left as they are.
                                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                            }
                        }
                        else
                        {
                            // Track event in app center
                            Analytics.TrackEvent("logon_success_pending", new Dictionary<string, string>{
                                { "User", responseUser.Id.ToString() }
                            });

                            // Clear last event cache on login
                            Akavache.BlobCache.LocalMachine.InvalidateAll();

                            // Set properties and return to login view
                            Application.Current.Properties["IsUserLoggedIn"] = false;
                            // Resets each login key to zero or empty in memory, so a pending
                            // account leaves no user, organization or official id behind in
                            // Properties.
                            Application.Current.Properties["UserId"] = 0;
                            Application.Current.Properties["OrgId"] = 0;
                            Application.Current.Properties["OfficialId"] = 0;
                            Application.Current.Properties["Email"] = string.Empty;
                            Application.Current.Properties["Password"] = string.Empty;
                            Application.Current.Properties["ICalUrl"] = string.Empty;

                            // Remove saved login credentials
                            await SecureStorageHelper.Instance.RemoveAll();

                            // The failure event carries the entered email, while the pending event
                            // above carries the user id.
                            Analytics.TrackEvent("logon_failed", new Dictionary<string, string>{
                                { "Email", EmailEntry }
                            });
                            await Application.Current.MainPage.DisplayAlert("Login failed", "Account not active.", "OK");
                        }
                    }
                    else
                    {
                        // Track event in app center
                        Analytics.TrackEvent("logon_failed", new Dictionary<string, string>{
                            { "Email", EmailEntry }
                        });
                        await Application.Current.MainPage.DisplayAlert("Login failed", "Invalid email or password.", "OK");
                    }

                    // Runs after every path, including successful navigation, and its change
                    // notification clears the bound password field.
                    PasswordEntry = string.Empty;

                });
            }
        }

        /// <summary>
        /// Like the other commands here, a fresh instance on each read; it only pushes the
        /// forgot-password page.
        /// </summary>
        public Command ForgotPasswordButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<ForgotPasswordPageModel>(true);
                });
            }
        }

        public Command RegisterButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<NewAccountPageModel>(true);
                });
            }
        }

        public Command TermsLabelTapped
        {
            get
            {
                return new Command(() =>
                {
                    Device.OpenUri(new Uri("http://go.lanvolin.com/terms"));
                });
            }
        }
    }
}
