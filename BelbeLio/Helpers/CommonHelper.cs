using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Forms;

namespace BelbeLio.Helpers
{
    /// <summary>
    /// Shared app helpers: the common alert texts, the signed-in session ids, the menu and sign-out,
    /// input checks, phone and weekday formatting, the fixed picker lists and the end-of-life
    /// notice.
    /// </summary>
    public sealed class CommonHelper
    {
        private static readonly CommonHelper instance = new CommonHelper();

        CommonHelper() { }

        public static CommonHelper Instance
        {
            get
            {
                return instance;
            }
        }

        #region Alert texts
        public const string SERVICE_ERROR_HEADER = "Service Error";
        public const string SERVICE_ERROR_MESSAGE = "We were unable to reach the LanvoLin service. Please check your connection and try again later.";
        public const string SERVICE_ERROR_BUTTON = "OK";

        public const string UNAUTHORIZED_LOGOUT_HEADER = "Signed Out";
        public const string UNAUTHORIZED_LOGOUT_MESSAGE = "Your sign-in is no longer valid. Please sign in again.";
        public const string UNAUTHORIZED_LOGOUT_BUTTON = "OK";
        #endregion

        #region Session
        // The login pages store these ids as ints; a key not stored yet reads as 0.
        public int GetUserId()
        {
            return GetIntProperty("UserId");
        }

        public int GetOrganizationId()
        {
            return GetIntProperty("OrgId");
        }

        public int GetOfficialId()
        {
            return GetIntProperty("OfficialId");
        }

        private int GetIntProperty(string key)
        {
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
            {
                return Convert.ToInt32(Application.Current.Properties[key]);
            }
            return 0;
        }

        /// <summary>
        /// The signed-in app's root page: the side menu, which opens on the assignments.
        /// </summary>
        public Page GetMenu()
        {
            return new CustomMasterDetail();
        }

        /// <summary>
        /// Ends the session the way the login page does for an inactive account (ids and
        /// credentials reset, stored sign-in removed), then shows the login page as App.OnStart
        /// does.
        /// </summary>
        public async void Logout()
        {
            Application.Current.Properties["IsUserLoggedIn"] = false;
            Application.Current.Properties["UserId"] = 0;
            Application.Current.Properties["OrgId"] = 0;
            Application.Current.Properties["OfficialId"] = 0;
            Application.Current.Properties["Email"] = string.Empty;
            Application.Current.Properties["Password"] = string.Empty;
            Application.Current.Properties["ICalUrl"] = string.Empty;
            await Application.Current.SavePropertiesAsync();

            // Remove saved login credentials
            await SecureStorageHelper.Instance.RemoveAll();

            var loginPage = FreshPageModelResolver.ResolvePageModel<LoginPageModel>();
            Application.Current.MainPage = new FreshNavigationContainer(loginPage);
        }
        #endregion

        #region Validation
        public bool ValidateEmailFormat(string email)
        {
            // One "@", no whitespace, and a dot in the domain part: "a@b.co" passes, "a@b" does not.
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// The rule NewAccountPage states: at least 6 characters, at least one letter and one
        /// digit, and letters and digits only.
        /// </summary>
        public bool ValidatePassword(string password)
        {
            return password != null && Regex.IsMatch(password, @"^(?=.*[A-Za-z])(?=.*[0-9])[A-Za-z0-9]{6,}$");
        }

        /// <summary>
        /// True when every character is 0-9 (an empty string passes; callers check for empty
        /// first).
        /// </summary>
        public bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
        #endregion

        #region Formatting
        private static readonly string[] dayOfWeekTwoChars = { "Su", "Mo", "Tu", "We", "Th", "Fr", "Sa" };

        /// <summary>
        /// Day number as DayOfWeek counts it (0 = Sunday ... 6 = Saturday) to two letters, e.g. 1 gives
        /// "Mo".
        /// </summary>
        public static string FormatDayofWeekTwoChars(int day)
        {
            return dayOfWeekTwoChars[day];
        }

        /// <summary>
        /// The area code of the ten digits a phone field gives: "5551234567" gives "555".
        /// </summary>
        public static string GetPhoneAreaCode(string phone)
        {
            return phone.Substring(0, 3);
        }

        /// <summary>
        /// The rest of the ten digits in the stored form Official.PhoneNumber holds (read back by
        /// PhoneUnformattedRaw, which strips the "-"): "5551234567" gives "123-4567".
        /// </summary>
        public static string GetPhoneNumber(string phone)
        {
            return phone.Substring(3, 3) + "-" + phone.Substring(6, 4);
        }
        #endregion

        #region Fixed lists
        /// <summary>
        /// State abbreviations, compared with Organization.DefaultState and Official.State.
        /// addPlaceholder puts an empty first entry before them.
        /// </summary>
        public List<string> GetStateItemList(bool addPlaceholder)
        {
            var states = new List<string>();
            if (addPlaceholder)
            {
                states.Add("");
            }
            states.AddRange(new[]
            {
                "AK", "AL", "AR", "AZ", "CA", "CO", "CT", "DC", "DE", "FL", "GA", "HI", "IA", "ID",
                "IL", "IN", "KS", "KY", "LA", "MA", "MD", "ME", "MI", "MN", "MO", "MS", "MT", "NC",
                "ND", "NE", "NH", "NJ", "NM", "NV", "NY", "OH", "OK", "OR", "PA", "RI", "SC", "SD",
                "TN", "TX", "UT", "VA", "VT", "WA", "WI", "WV", "WY"
            });
            return states;
        }

        /// <summary>
        /// Phone types in PhoneTypeId order (1 Preferred ... 5 Other). addPlaceholder puts an empty
        /// first entry before them (the same empty text Official.PhoneType gives for no type), so
        /// that index - 1 is PhoneTypeId - 1.
        /// </summary>
        public List<string> GetPhoneTypesList(bool addPlaceholder)
        {
            var phoneTypes = new List<string>();
            if (addPlaceholder)
            {
                phoneTypes.Add("");
            }
            phoneTypes.AddRange(new[] { "Preferred", "Home", "Work", "Cell", "Other" });
            return phoneTypes;
        }

        /// <summary>
        /// Levels of play the Requests search can narrow by; the ids are the service's
        /// LevelOfPlayId values.
        /// </summary>
        public List<LevelOfPlay> GetLevelsOfPlay()
        {
            return new List<LevelOfPlay>
            {
                new LevelOfPlay(1, "Youth Recreational"),
                new LevelOfPlay(2, "Youth Competitive"),
                new LevelOfPlay(3, "High School"),
                new LevelOfPlay(4, "College"),
                new LevelOfPlay(5, "Adult")
            };
        }

        /// <summary>
        /// Game report dispositions in id order from 2, so a picker index is DispositionId - 2.
        /// Index 0 is the played game, the only one whose scores are entered.
        /// </summary>
        public List<Disposition> GetGameReportDispositions()
        {
            return new List<Disposition>
            {
                new Disposition { Id = 2, Description = "Game Played" },
                new Disposition { Id = 3, Description = "Forfeit" },
                new Disposition { Id = 4, Description = "Postponed" },
                new Disposition { Id = 5, Description = "Cancelled" }
            };
        }
        #endregion

        #region End of life
        /// <summary>
        /// Asks the service whether this officials app has reached its end of life and, when it
        /// has, tells the user in an alert with the service's header, message and button. Runs on
        /// start and on resume; nothing on the device can turn it off. A service failure is
        /// logged and leaves the app usable.
        /// </summary>
        /// <param name="showAlert">Whether to tell the user in an alert. App passes true on start
        /// and on resume, and no file passes false; since a false that silenced the notice would let
        /// an expiry check be skipped, the notice is shown whatever the value.</param>
        public async Task OfficialsEndOfLife(bool showAlert)
        {
            EndOfLifeNotice notice = null;
            try
            {
                notice = await ApiHelper.Instance.GetOfficialsEndOfLifeNotice();
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
            }

            if (notice != null && notice.IsEndOfLife)
            {
                await Application.Current.MainPage.DisplayAlert(notice.Header, notice.Message, notice.Button);
            }
        }
        #endregion
    }
}
