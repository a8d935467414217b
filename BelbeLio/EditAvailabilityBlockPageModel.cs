/*
 * Edits one existing availability block that is passed in when the page is opened. Init stores the
 * block, and ViewIsAppearing copies its dates, times, recurrence flag and weekday flags into the
 * bindable properties. SaveButtonPressed checks those properties with IsFormValid, builds a
 * PostAvailabilityBlock from them and sends it as an update keyed by the stored block's Id.
 * DeleteBlockButtonPressed asks for confirmation and deletes the block by that same Id. Init must
 * run before ViewIsAppearing, because ViewIsAppearing reads Block. Both commands set IsBusy around
 * the server call, pop the page when it succeeds, and log API exceptions with the user id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FreshMvvm;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Every property setter below returns early when the new value equals the current one, so
    /// PropertyChanged is raised only on a real change.
    /// </summary>
    public class EditAvailabilityBlockPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Backing fields for the bindable properties below; the seven day flags map to the Sunday
        /// to Saturday properties.
        /// </summary>
        private bool _IsRecurring, _IsBusy = false , _IsMonday, _IsTuesday, _IsWednesday, _IsThursday, _IsFriday, _IsSaturday, _IsSunday;
        private OfficialAvailability _Block;
        private TimeSpan _StartTime, _EndTime;
        private DateTime _StartDate, _SingleDate, _EndDate;

        public Command SaveButtonPressed
        {
            get
            {
                // The getter builds a new Command each time the property is read, so no state is
                // kept between reads of the property.
                return new Command(async () =>
                {
                    // Busy is raised before validation and cleared again before every alert or
                    // early return below, so the indicator never stays up while a dialog is
                    // waiting.
                    IsBusy = true;
                    //Checking to confirm field data is valid
                    List<string> validityMessages = IsFormValid();
                    // Any validation message stops the save here, before anything is sent to the
                    // server.
                    if (validityMessages.Count > 0)
                    {
                        //create message to indicate what fields are  invalid.
                        StringBuilder sb = new StringBuilder();
                        // The header switches between singular and plural by message count. For
                        // example, two errors give the "fields are" header, a blank line, and then
                        // each message on its own line.
                        if (validityMessages.Count == 1)
                        {
                            sb.Append("The following field is either incomplete or invalid:\n");
                        }
                        else
                        {
                            sb.Append("The following fields are either incomplete or invalid:\n");
                        }
                        foreach (string s in validityMessages)
                        {
                            // The header already ends in a newline, so prefixing each message with
                            // another one puts a blank line between the header and the first
                            // message.
                            sb.Append("\n" + s);
                        }

                        IsBusy = false;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Unable To Save Block", sb.ToString(), "OK");

                        return;
                    }

                    PostAvailabilityBlock block = new PostAvailabilityBlock();
                    // The owner id comes from the current session through CommonHelper, not from
                    // the block being edited.
                    block.OfficialId = CommonHelper.Instance.GetOfficialId();
                    // Only a time of day is picked, so today's date is attached to make a
                    // DateTime. For example, a StartTime of 09:30 becomes today at 09:30.
                    block.StartTime = DateTime.Today + StartTime;
                    block.EndTime = DateTime.Today + EndTime;
                    // A recurring block sends its date range and the seven day flags; a single
                    // block sends one date as both the start and the end.
                    if (IsRecurring)
                    {
                        block.RecurringFlag = "Y";
                        block.StartDate = StartDate;
                        block.EndDate = EndDate;
                        // The flags are added from Sunday at index 0 to Saturday at index 6.
                        // ViewIsAppearing reads RecurringDays with the same indexes, so the two
                        // orders must stay in step.
                        List<bool> recurringDays = new List<bool>();
                        recurringDays.Add(Sunday);
                        recurringDays.Add(Monday);
                        recurringDays.Add(Tuesday);
                        recurringDays.Add(Wednesday);
                        recurringDays.Add(Thursday);
                        recurringDays.Add(Friday);
                        recurringDays.Add(Saturday);
                        block.RecurringDays = recurringDays;

                    }
                    else
                    {
                        block.RecurringFlag = "N"; 
                        // A single-date block still sends seven flags, all false, so the list
                        // always has seven entries.
                        block.RecurringDays = new List<bool>() { false, false, false, false, false, false, false };
                        block.StartDate = SingleDate;
                        block.EndDate = SingleDate;
                    }
                    // Comments come from the stored Block rather than from a separate property.
                    // Null or whitespace-only text is sent as an empty string, and other text is
                    // trimmed.
                    if (!String.IsNullOrWhiteSpace(Block.Comments))
                    {
                        block.Comments = Block.Comments.Trim();
                    }
                    else
                    {
                        block.Comments = "";
                    }
                    block.BlockedFlag = "Y";

  
                    try
                    {
                        // The update is keyed by the original block's Id. A false result means the
                        // call returned without success, which is shown as a communication
                        // failure.
                        bool result = await ApiHelper.Instance.PutOfficialAvailabilityBlock(block, Block.Id);
                        IsBusy = false;
                        if (result)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Block Updated", "Availability block updated.", "OK");
                            // The page is popped only after the success alert has been dismissed.
                            await CoreMethods.PopPageModel(false, true);
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Block Not Updated", "Communication failed with servers.", "OK");
                        }
                    }
                    catch (ApiUnauthorizedException apiUnauthorizedException)
                    {
                        // The error is logged with the user id before the alert is shown, and the
                        // logout happens only after the user dismisses that alert.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiUnauthorizedException, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                        IsBusy = false;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException apiException)
                    {
                        // Any other API failure is logged and shown as a service error, and the
                        // page stays open so the user can try again.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiException, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                        IsBusy = false;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// Collects every problem instead of stopping at the first one, and returns an empty list
        /// when the form is valid. The time check has no exception for blocks that cross midnight:
        /// 10:00 to 10:00 fails, and so does 22:00 to 01:00. For recurring blocks only the date
        /// parts are compared, so a StartDate equal to the EndDate fails, and a recurring range
        /// must span at least two days. SingleDate is not checked at all.
        /// </summary>
        private List<string> IsFormValid()
        {
            List<string> errors = new List<string>();

            if (StartTime.TotalSeconds >= EndTime.TotalSeconds)
            {
                errors.Add("The Start Time cannot be greater or equal to the End Time.");
            }

            if (IsRecurring)
            {
                if (StartDate.Date >= EndDate.Date)
                {
                    errors.Add("The Start Date cannot be greater or equal to the End Date.");
                }

                // Runs only in recurring mode; in single-date mode the day flags are ignored.
                if (!Monday && !Tuesday && !Wednesday && !Thursday && !Friday && !Saturday && !Sunday)
                {
                    errors.Add("At least one Day must be selected if a Recurring time has been selected.");
                }
            }

            return errors;

        }

        public Command DeleteBlockButtonPressed
        {
            get
            {
                // Nothing is sent unless the user picks "Delete"; Cancel leaves everything as it
                // was and never sets IsBusy.
                return new Command(async () =>
                {

                    try
                    {

                        // The confirmation text is built from the block's DatesDescription and
                        // TimeDescription, one on each line.
                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Confirm Availability Block Deletion", "Are you sure you want to delete the block for " + Block.DatesDescription + "\n" + Block.TimeDescription + "?", "Delete", "Cancel"))
                        {
                            IsBusy = true;
                            // The delete is keyed by Id. A false result is reported as being
                            // unable to reach the servers, and the page stays open.
                            bool result = await ApiHelper.Instance.DeleteAvailabilityBlock(Block.Id);
                            IsBusy = false;
                            if (result)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Availability Block Deleted", "You deleted the block for " + Block.DatesDescription + "\n" + Block.TimeDescription + ".", "OK");
                                await CoreMethods.PopPageModel(false, true);
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Availability Block Not Deleted", "Unable to contact servers.", "OK");
                            }
                        }
                    }
                    catch (ApiUnauthorizedException apiUnauthorizedException)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiUnauthorizedException, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException apiException)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiException, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                        IsBusy = false;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// Runs on every appearance, so it reloads the form from Block each time and overwrites any
        /// unsaved edits if the page appears again.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            StartDate = Block.StartDate;
            EndDate = Block.EndDate;
            // SingleDate starts at the block's StartDate, so switching a recurring block to
            // single-date mode begins from its first date.
            SingleDate = Block.StartDate;

            // TimeOfDay drops the date part and keeps only the clock time that the time fields
            // hold.
            StartTime = Block.StartTime.TimeOfDay;
            EndTime = Block.EndTime.TimeOfDay;
            // Only the exact string "Y" counts as recurring; any other value loads the block as
            // single-date.
            IsRecurring = Block.RecurringFlag.Equals("Y");
            // The day flags are loaded only for recurring blocks. For a single-date block they
            // keep their current values, which start as false.
            if (IsRecurring)
            {
                Sunday = Block.RecurringDays[0];
                Monday = Block.RecurringDays[1];
                Tuesday = Block.RecurringDays[2];
                Wednesday = Block.RecurringDays[3];
                Thursday = Block.RecurringDays[4];
                Friday = Block.RecurringDays[5];
                Saturday = Block.RecurringDays[6];
            }
         }
        /// <summary>
        /// Expects an OfficialAvailability. A non-null object of another type makes the cast throw,
        /// and null leaves Block empty.
        /// </summary>
        public override void Init(object initData)
        {

            if (initData != null)
            {
                Block = (OfficialAvailability)initData;
            } else
            {
                Block = null;
            }
        }

        /// <summary>
        /// Also raises IsNotRecurring, because that property is computed from this one and has no
        /// backing field of its own.
        /// </summary>
        public bool IsRecurring
        {
            get
            {
                return _IsRecurring;
            }
            set
            {
                if (_IsRecurring == value)
                {
                    return;
                }
                _IsRecurring = value;
                RaisePropertyChanged(nameof(IsNotRecurring));
                RaisePropertyChanged(nameof(IsRecurring));
            }
        }

        /// <summary>
        /// The block being edited. Its Id is the key for both update and delete, and its Comments
        /// are sent as they are when saving.
        /// </summary>
        public OfficialAvailability Block
        {
            get
            {
                return _Block;
            }
            set
            {
                if (Equals(_Block, value))
                {
                    return;
                }
                _Block = value;
                RaisePropertyChanged(nameof(Block));
            }
        }

        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                if (_IsBusy == value)
                {
                    return;
                }
                _IsBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public bool Monday
        {
            get
            {
                return _IsMonday;
            }
            set
            {
                if (_IsMonday == value)
                {
                    return;
                }
                _IsMonday = value;
                RaisePropertyChanged(nameof(Monday));
            }
        }

        public bool Tuesday
        {
            get
            {
                return _IsTuesday;
            }
            set
            {
                if (_IsTuesday == value)
                {
                    return;
                }
                _IsTuesday = value;
                RaisePropertyChanged(nameof(Tuesday));
            }
        }

        public bool Wednesday
        {
            get
            {
                return _IsWednesday;
            }
            set
            {
                if (_IsWednesday == value)
                {
                    return;
                }
                _IsWednesday = value;
                RaisePropertyChanged(nameof(Wednesday));
            }
        }

        public bool Thursday
        {
            get
            {
                return _IsThursday;
            }
            set
            {
                if (_IsThursday == value)
                {
                    return;
                }
                _IsThursday = value;
                RaisePropertyChanged(nameof(Thursday));
            }
        }

        public bool Friday
        {
            get
            {
                return _IsFriday;
            }
            set
            {
                if (_IsFriday == value)
                {
                    return;
                }
                _IsFriday = value;
                RaisePropertyChanged(nameof(Friday));
            }
        }

        public bool Saturday
        {
            get
            {
                return _IsSaturday;
            }
            set
            {
                if (_IsSaturday == value)
                {
                    return;
                }
                _IsSaturday = value;
                RaisePropertyChanged(nameof(Saturday));
            }
        }

        public bool Sunday
        {
            get
            {
                return _IsSunday;
            }
            set
            {
                if (_IsSunday == value)
                {
                    return;
                }
                _IsSunday = value;
                RaisePropertyChanged(nameof(Sunday));
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                if (TimeSpan.Equals(_StartTime, value))
                {
                    return;
                }
                _StartTime = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }
        public TimeSpan EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                if (TimeSpan.Equals(_EndTime, value))
                {
                    return;
                }
                _EndTime = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                if (DateTime.Equals(_StartDate, value))
                {
                    return;
                }
                _StartDate = value;
                RaisePropertyChanged(nameof(StartDate));
            }
        }

        /// <summary>
        /// Used only in single-date mode, where it becomes both the start and the end date sent to
        /// the server.
        /// </summary>
        public DateTime SingleDate
        {
            get
            {
                return _SingleDate;
            }
            set
            {
                if (DateTime.Equals(_SingleDate, value))
                {
                    return;
                }
                _SingleDate = value;
                RaisePropertyChanged(nameof(SingleDate));
            }
        }
        
        public DateTime EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                if (DateTime.Equals(_EndDate, value))
                {
                    return;
                }
                _EndDate = value;
                RaisePropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>
        /// The inverse of IsRecurring, for bindings to the single-date controls. Its getter always
        /// reflects IsRecurring.
        /// </summary>
        public bool IsNotRecurring
        {

            get
            {
                return !IsRecurring;
            }
            set
            {
                if (IsNotRecurring == value)
                {
                    return;
                }
                IsNotRecurring = !IsRecurring;
                RaisePropertyChanged(nameof(IsNotRecurring));
            }
        }
    }
}
