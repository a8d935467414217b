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
    ///  The Add Availability Block Page Model class
    /// </summary>
    public class AddAvailabilityBlockPageModel : FreshBasePageModel
    {
        /// <summary>
        ///  Recurring Availability Block Flag, save in the incoming data in the presentation.
        /// </summary>
        /// <value>bool</value>
        bool _isRecurring;
        /// <summary>
        /// IsNotRecurring is derived from this flag, so both change notifications are raised
        /// whenever it changes.
        /// </summary>
        public bool IsRecurring
        {
            get => _isRecurring;

            set
            {
                if (_isRecurring == value)
                {
                    return;
                }

                _isRecurring = value;
                RaisePropertyChanged(nameof(IsNotRecurring));
                RaisePropertyChanged(nameof(IsRecurring));
            }
        }

        /// <summary>
        ///  Saving State
        /// </summary>
        /// <value>bool</value>
        bool _isSaving;
        /// <summary>
        /// True while the save command runs, and cleared before any alert for the result.
        /// </summary>
        public bool Ai
        {
            get => _isSaving;

            set
            {
                if (_isSaving == value)
                {
                    return;
                }

                _isSaving = value;
                RaisePropertyChanged(nameof(Ai));
            }
        }

        /// <summary>
        ///  Monday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _monday;
        public bool Monday
        {
            get => _monday;

            set
            {
                if (_monday == value)
                {
                    return;
                }

                _monday = value;
                RaisePropertyChanged(nameof(Monday));
            }
        }

        /// <summary>
        ///  Tuesday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _tuesday;
        public bool Tuesday
        {
            get => _tuesday;

            set
            {
                if (_tuesday == value)
                {
                    return;
                }

                _tuesday = value;
                RaisePropertyChanged(nameof(Tuesday));
            }
        }

        /// <summary>
        ///  Wednesday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _wednesday;
        public bool Wednesday
        {
            get => _wednesday;

            set
            {
                if (_wednesday == value)
                {
                    return;
                }

                _wednesday = value;
                RaisePropertyChanged(nameof(Wednesday));
            }
        }

        /// <summary>
        ///  Thursday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _thursday;
        public bool Thursday
        {
            get => _thursday;

            set
            {
                if (_thursday == value)
                {
                    return;
                }

                _thursday = value;
                RaisePropertyChanged(nameof(Thursday));
            }
        }

        /// <summary>
        ///  Friday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _friday;
        public bool Friday
        {
            get => _friday;

            set
            {
                if (_friday == value)
                {
                    return;
                }

                _friday = value;
                RaisePropertyChanged(nameof(Friday));
            }
        }

        /// <summary>
        ///  Saturday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _saturday;
        public bool Saturday
        {
            get => _saturday;

            set
            {
                if (_saturday == value)
                {
                    return;
                }

                _saturday = value;
                RaisePropertyChanged(nameof(Saturday));
            }
        }

        /// <summary>
        ///  Sunday, save the day flag to the added block model.
        /// </summary>
        /// <value>bool</value>
        bool _sunday;
        public bool Sunday
        {
            get => _sunday;

            set
            {
                if (_sunday == value)
                {
                    return;
                }

                _sunday = value;
                RaisePropertyChanged(nameof(Sunday));
            }
        }

        /// <summary>
        ///  Block Data
        /// </summary>
        /// <value>PostAvailabilityBlock</value>
        PostAvailabilityBlock _block;
        public PostAvailabilityBlock Block
        {
            get => _block;

            set
            {
                if (Equals(_block, value))
                {
                    return;
                }

                _block = value;
                RaisePropertyChanged(nameof(Block));
            }
        }

        /// <summary>
        ///  Start Time
        /// </summary>
        /// <value>TimeSpan</value>
        TimeSpan _startTime;
        public TimeSpan StartTime
        {
            get => _startTime;

            set
            {
                if (TimeSpan.Equals(_startTime, value))
                {
                    return;
                }

                _startTime = value;
                // StartTimeDisplay is computed from StartTime, so it has to be notified here as
                // well.
                RaisePropertyChanged(nameof(StartTimeDisplay));
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        /// <summary>
        ///  Start Time
        /// </summary>
        /// <value>string</value>
        public string StartTimeDisplay
        {
            // Today's date only anchors the time so it can be formatted. For example, 13:30 shows
            // as "01:30 PM".
            get => ((DateTime.Today).Add(StartTime)).ToString("hh:mm tt");
        }

        /// <summary>
        ///  End Time
        /// </summary>
        /// <value>TimeSpan</value>
        TimeSpan _endTime;
        public TimeSpan EndTime
        {
            get => _endTime;

            set
            {
                if (TimeSpan.Equals(_endTime, value))
                {
                    return;
                }

                _endTime = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        /// <summary>
        ///  Start Date
        /// </summary>
        /// <value>DateTime</value>
        DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;

            set
            {
                if (DateTime.Equals(_startDate, value))
                {
                    return;
                }

                _startDate = value;
                RaisePropertyChanged(nameof(StartDate));
            }
        }

        /// <summary>
        ///  Single date if not recurring
        /// </summary>
        /// <value>DateTime</value>
        DateTime _singleDate;
        public DateTime SingleDate
        {
            get => _singleDate;

            set
            {
                if (DateTime.Equals(_singleDate, value))
                {
                    return;
                }

                _singleDate = value;
                RaisePropertyChanged(nameof(SingleDate));
            }
        }
        /// <summary>
        ///  End Date
        /// </summary>
        /// <value>DateTime</value>
        DateTime _endDate;
        public DateTime EndDate
        {
            get => _endDate;

            set
            {
                if (DateTime.Equals(_endDate, value))
                {
                    return;
                }

                _endDate = value;
                RaisePropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>
        ///  Start Time Picker Visible
        /// </summary>
        /// <value>bool</value>
        bool _startTimeOpen;
        public bool StartTimeOpen
        {
            get => _startTimeOpen;

            set
            {
                if (_startTimeOpen == value)
                {
                    return;
                }

                _startTimeOpen = value;
                RaisePropertyChanged(nameof(StartTimeOpen));
            }
        }

        /// <summary>
        ///  isNotRecurring data get/set
        /// </summary>
        /// <value>bool</value>
        public bool IsNotRecurring
        {
            get => !IsRecurring;

            set
            {
                if (IsNotRecurring == value)
                {
                    return;
                }

                IsRecurring = !value;
                RaisePropertyChanged(nameof(IsNotRecurring));
            }
        }

        /// <summary>
        ///  When the view is appearing, bind to the start/end dates and build a new Block.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // A new block and dates reset to now on every appearance, so the form starts over each
            // time the page is shown.
            Block = new PostAvailabilityBlock();
            StartDate = DateTime.Now;
            // The end date starts equal to the start date. A recurring block fails validation
            // until the end date is moved later.
            EndDate = StartDate;
            SingleDate = StartDate;
        }

        /// <summary>
        ///  Save Button Pressed
        /// </summary>
        /// <returns></returns>
        public Command SaveButtonPressed => new Command(async () =>
        {
            // Rather than using alert chains lets validate and see if there are any errors, spit them out to an alert, and continue.
            Ai = true;
            // All validation errors are gathered first and then shown together in one alert.
            List<string> validFail = IsFormValid();
            if (validFail.Count > 0)
            {
                StringBuilder errors = new StringBuilder();
                if (validFail.Count == 1)
                {
                    errors.Append("The following field is either incomplete or invalid:\n");
                }
                else
                {
                    errors.Append("The following fields are either incomplete or invalid:\n");
                }

                foreach (string err in validFail)
                {
                    errors.Append("\n" + err);
                }

                Ai = false;
                await Application.Current.MainPage.DisplayAlert("Unable To Save Block", errors.ToString(), "OK");
            }

            else
            {
                // Set required Block info
                Block.OfficialId = CommonHelper.Instance.GetOfficialId();
                // Only the time of day is meaningful. The date part is always today, and the real
                // dates go in StartDate and EndDate.
                Block.StartTime = DateTime.Today.Add(StartTime);
                Block.EndTime = DateTime.Today.Add(EndTime);

                // Time doesn't show because either there is only one day, or it is a recurring event.  Determine this and save.
                if (IsRecurring)
                {
                    // Recurring
                    Block.RecurringFlag = "Y";
                    Block.StartDate = StartDate;
                    Block.EndDate = EndDate;

                    // Recurring days
                    var days = new List<bool> { };
                    // The order is fixed with Sunday at index 0, the same order as DayOfWeek.
                    // Reordering these lines shifts the days sent.
                    days.Add(Sunday);
                    days.Add(Monday);
                    days.Add(Tuesday);
                    days.Add(Wednesday);
                    days.Add(Thursday);
                    days.Add(Friday);
                    days.Add(Saturday);
                    Block.RecurringDays = days;

                }
                else
                {
                    // Single day
                    Block.RecurringFlag = "N";
                    // Seven false values keep the list the same length as in the recurring case.
                    Block.RecurringDays = new List<bool> { false, false, false, false, false, false, false };
                    Block.StartDate = SingleDate;
                    Block.EndDate = SingleDate;
                }

                // Comments, trim
                if (!string.IsNullOrWhiteSpace(Block.Comments))
                {
                    // Whitespace-only or null comments become an empty string, and any other
                    // comments are trimmed.
                    Block.Comments = Block.Comments.Trim();
                }
                else
                {
                    Block.Comments = "";
                }

                // Always a blocked event
                Block.BlockedFlag = "Y";

                // Send the block
                try
                {

                    // A false result shows the communication alert and keeps the page open. API
                    // exceptions are handled in the catches below.
                    var response = await ApiHelper.Instance.PostOfficialAvailabilityBlock(Block);

                    Ai = false;
                    // If the request is successful lets push back on to the stack and refresh the Availability Block page
                    if (response)
                    {
                        await Application.Current.MainPage.DisplayAlert("Block Saved", "Availability block added.", "OK");
                        // Returns to the previous page without a modal pop, with animation.
                        await CoreMethods.PopPageModel(false, true);

                    }
                    else
                    {
                        // Indicate the error
                        await Application.Current.MainPage.DisplayAlert("Block Not Saved", "Communication failed with servers.", "OK");
                    }
                }
                catch (ApiUnauthorizedException e)
                {
                    // The user id is attached so the tracked error can be tied to an account.
                    var attributes = new Dictionary<string, string>
                    {
                        {"User", CommonHelper.Instance.GetUserId().ToString()},
                    };
                    Crashes.TrackError(e, attributes);
                    Ai = false;
                    await Application.Current.MainPage.DisplayAlert(
                        CommonHelper.UNAUTHORIZED_LOGOUT_HEADER,
                        CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE,
                        CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON
                    );
                    // Logout runs only after the user dismisses the alert.
                    CommonHelper.Instance.Logout();
                }
                catch (ApiException e)
                {
                    var attributes = new Dictionary<string, string>
                    {
                        {"User", CommonHelper.Instance.GetUserId().ToString()},
                    };
                    Crashes.TrackError(e, attributes);
                    Ai = false;
                    await Application.Current.MainPage.DisplayAlert(
                        CommonHelper.SERVICE_ERROR_HEADER,
                        CommonHelper.SERVICE_ERROR_MESSAGE,
                        CommonHelper.SERVICE_ERROR_BUTTON
                    );
                }
            }
        });


        /// <summary>
        ///  Perform standard data validation
        /// </summary>
        /// <returns>List of string errors, if count is 0 then valid</returns>
        private List<string> IsFormValid()
        {
            List<string> errors = new List<string>();
            // Validate the start time
            if (StartTime.TotalSeconds >= EndTime.TotalSeconds)
            {
                // Equal times are rejected as well. For example, 09:00 to 09:00 fails.
                errors.Add("The Start Time cannot be greater or equal to the End Time.");
            }

            if (IsRecurring)
            {
                // The date comparison ignores the time of day, so a recurring range must span at
                // least two calendar days.
                if (StartDate.Date >= EndDate.Date)
                {
                    errors.Add("The Start Date cannot be greater or equal to the End Date.");
                }

                // A recurring block with no weekday would block nothing, so one day is required.
                if (!Monday && !Tuesday && !Wednesday && !Thursday && !Friday && !Saturday && !Sunday)
                {
                    errors.Add("At least one Day must be selected if a Recurring time has been selected.");
                }
            }

            return errors;
        }
    }
}
