/*
 * A view model shows one assignment and lets the official confirm, reject, delete or request it.
 * Init stores the Assignment from the navigation data. Each time the page appears, ViewIsAppearing
 * picks which buttons to show from AssignmentType, builds the address and the detail rows, and
 * asks ApiHelper for the organization and the game's other officials. It then points ListItems at
 * whichever of the two row lists SelectedSegment selects. Each command calls ApiHelper and pops
 * the page on success. Every command catches ApiUnauthorizedException by tracking it, alerting and
 * logging out, and ApiException by tracking it and showing a generic alert.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Bindable state for the assignment detail page, built on FreshMvvm; each setter below raises
    /// PropertyChanged only when the stored value actually changes.
    /// </summary>
    public class EditAssignmentPageModel: FreshBasePageModel
    {
        /// <summary>
        /// Set by Init and read without a null check by ViewIsAppearing and by every command, so it
        /// must hold an assignment before the page appears.
        /// </summary>
        private Assignment _assignment;
        public Assignment Assignment
        {
            get => _assignment;
            set
            {
                if (Equals(_assignment, value))
                    return;

                _assignment = value;
                RaisePropertyChanged(nameof(Assignment));
            }
        }

        /// <summary>
        /// The accept, cancel and request visibility flags are always set together in
        /// ViewIsAppearing, one combination per AssignmentType value.
        /// </summary>
        private bool _acceptButtonVisible;
        public bool AcceptButtonVisible
        {
            get => _acceptButtonVisible;
            set
            {
                if (_acceptButtonVisible == value)
                    return;

                _acceptButtonVisible = value;
                RaisePropertyChanged(nameof(AcceptButtonVisible));
            }
        }

        private bool _cancelButtonVisible;
        public bool CancelButtonVisible
        {
            get => _cancelButtonVisible;
            set
            {
                if (_cancelButtonVisible == value)
                    return;

                _cancelButtonVisible = value;
                RaisePropertyChanged(nameof(CancelButtonVisible));
            }
        }

        private bool _requestButtonVisible;
        public bool RequestButtonVisible
        {
            get => _requestButtonVisible;
            set
            {
                if (_requestButtonVisible == value)
                    return;

                _requestButtonVisible = value;
                RaisePropertyChanged(nameof(RequestButtonVisible));
            }
        }

        /// <summary>
        /// True only for an "Available" assignment; RequestAssignmentPressed turns it off while a
        /// request runs and back on after each handled outcome.
        /// </summary>
        private bool _requestEnabled;
        public bool RequestEnabled
        {
            get => _requestEnabled;
            set
            {
                if (_requestEnabled == value)
                    return;

                _requestEnabled = value;
                RaisePropertyChanged(nameof(RequestEnabled));
            }
        }

        /// <summary>
        /// Rows for segment 0, built in ViewIsAppearing from the level of play, role and status, so
        /// it holds between zero and three rows.
        /// </summary>
        private List<ListItem> _assignmentDetails;
        public List<ListItem> AssignmentDetails
        {
            get => _assignmentDetails;
            set
            {
                if (Equals(_assignmentDetails, value))
                    return;

                _assignmentDetails = value;
                RaisePropertyChanged(nameof(AssignmentDetails));
            }
        }

        /// <summary>
        /// Rows for segment 1, one per official on the game; it stays null until ViewIsAppearing
        /// either fills it or replaces null with an empty list.
        /// </summary>
        private List<ListItem> _officialDetails;
        public List<ListItem> OfficialDetails
        {
            get => _officialDetails;
            set
            {
                if (Equals(_officialDetails, value))
                    return;

                _officialDetails = value;
                RaisePropertyChanged(nameof(OfficialDetails));
            }
        }

        /// <summary>
        /// The list the page shows; it always refers to AssignmentDetails or OfficialDetails, or to
        /// a fresh empty list while they are being swapped.
        /// </summary>
        private List<ListItem> _listItems;
        public List<ListItem> ListItems
        {
            get => _listItems;
            set
            {
                if (Equals(_listItems, value))
                    return;

                _listItems = value;
                RaisePropertyChanged(nameof(ListItems));
            }
        }

        /// <summary>
        /// Joined from the location's street and city text and used as the maps query by
        /// AddressTapped; it is assigned only when a street address exists, so otherwise it keeps
        /// its previous value.
        /// </summary>
        private string _address;
        public string Address
        {
            get => _address;
            set
            {
                // Ordinal comparison is an exact character match, so a change that differs only in
                // case still raises PropertyChanged.
                if (string.Equals(_address, value, StringComparison.Ordinal))
                    return;

                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        private string _addressLocation;
        public string AddressLocation
        {
            get => _addressLocation;
            set
            {
                if (string.Equals(_addressLocation, value, StringComparison.Ordinal))
                    return;

                _addressLocation = value;
                RaisePropertyChanged(nameof(AddressLocation));
            }
        }

        private string _dateAndTime;
        public string DateAndTime
        {
            get => _dateAndTime;
            set
            {
                if (string.Equals(_dateAndTime, value, StringComparison.Ordinal))
                    return;

                _dateAndTime = value;
                RaisePropertyChanged(nameof(DateAndTime));
            }
        }

        /// <summary>
        /// Set true when async work starts and false when it ends, both in ViewIsAppearing and in
        /// the commands.
        /// </summary>
        private bool _ai;
        public bool Ai
        {
            get => _ai;
            set
            {
                if (_ai == value)
                    return;

                _ai = value;
                RaisePropertyChanged(nameof(Ai));
            }
        }

        /// <summary>
        /// Reset to false on every appearance and set true only when the organization settings
        /// allow officials and the game returns at least one.
        /// </summary>
        private bool _officialsVisible;
        public bool OfficialsVisible
        {
            get => _officialsVisible;
            set
            {
                if (_officialsVisible == value)
                    return;

                _officialsVisible = value;
                RaisePropertyChanged(nameof(OfficialsVisible));
            }
        }

        /// <summary>
        /// A value of 0 selects AssignmentDetails and any other value selects OfficialDetails; it
        /// starts at 0.
        /// </summary>
        private int _selectedSegment = 0;
        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                if (_selectedSegment == value)
                    return;

                _selectedSegment = value;
                RaisePropertyChanged(nameof(SelectedSegment));

                // The swap is posted to the main thread and uses the captured value. ListItems
                // first moves to a new empty list, so the final assignment is always a different
                // reference from the current one. Because of that, the Equals check in the
                // ListItems setter cannot skip the notification even when the same list was
                // already shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Ai = true;
                    ListItems = new List<ListItem>();
                    if (value == 0)
                    {
                        ListItems = AssignmentDetails;
                    }
                    else
                    {
                        ListItems = OfficialDetails;
                    }
                    Ai = false;
                });
            }
        }

        /// <summary>
        /// Empty constructor; all state arrives through Init and ViewIsAppearing.
        /// </summary>
        public EditAssignmentPageModel()
        {
        }

        /// <summary>
        /// Runs on every appearance as an async void override, so exceptions other than the two
        /// caught API types leave it unobserved by any caller. The order is: reset the list, set
        /// button visibility, build address and rows, fetch server data, publish the lists, and
        /// finally choose what ListItems shows.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Posted to the main thread. ListItems goes to null and then to a new empty list, so
            // the view is cleared before any rows from the previous appearance could be shown
            // again.
            Device.BeginInvokeOnMainThread(() =>
            {
                Ai = true;
                ListItems = null;
                ListItems = new List<ListItem>();
            });

            // Resets to the first segment. If the previous value was 1, the setter posts a swap
            // that may still see the lists from the last appearance; the final post at the end of
            // this method sets ListItems again.
            SelectedSegment = 0;
            OfficialsVisible = false;

            // Kept local and published only after the server calls, or in the ApiException
            // handler, so the bound list is not changed while it is being built.
            var assignmentDetails = new List<ListItem>();

            // AssignmentType is compared exactly and case-sensitively. "Pending" shows Accept,
            // "Available" shows Request and enables it, "Requested" shows Cancel, and any other
            // value hides all three. A null AssignmentType throws NullReferenceException here.
            if (Assignment.AssignmentType.Equals("Pending"))
            {
                AcceptButtonVisible = true;
                CancelButtonVisible = false;
                RequestButtonVisible = false;
                RequestEnabled = false;
            }
            else
                if (Assignment.AssignmentType.Equals("Available"))
            {
                AcceptButtonVisible = false;
                CancelButtonVisible = false;
                RequestButtonVisible = true;
                RequestEnabled = true;
            }
            else
                    if (Assignment.AssignmentType.Equals("Requested"))
            {
                AcceptButtonVisible = false;
                CancelButtonVisible = true;
                RequestButtonVisible = false;
                RequestEnabled = false;
            }
            else
            {
                AcceptButtonVisible = false;
                CancelButtonVisible = false;
                RequestButtonVisible = false;
                RequestEnabled = false;
            }

            //Add Location
            if (Assignment.GameLocation != null)
            {
                // Copied as is, even when null; only the street-based Address below depends on
                // content.
                AddressLocation = Assignment.GameLocation.LocationDescription;

                // For a street "A" and city text "B", the result is "A, B". A street alone gives
                // "A". City text without a street appends nothing, so Address is left unchanged.
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrWhiteSpace(Assignment.GameLocation.StreetAddress))
                {
                    sb.Append(Assignment.GameLocation.StreetAddress);
                    if (!string.IsNullOrWhiteSpace(Assignment.GameLocation.CityStateZip))
                    {
                        sb.Append(", ");
                        sb.Append(Assignment.GameLocation.CityStateZip);
                    }
                }

                if (sb.Length > 0)
                {
                    Address = sb.ToString();
                }

            }


            //Add Level of Play
            if (!string.IsNullOrEmpty(Assignment.LevelOfPlayDescription))
            {
                // Rows are added in a fixed order: Level of Play, Role, then Status. A null or
                // empty description skips its row.
                assignmentDetails.Add(new ListItem { Label = "Level of Play", Value = Assignment.LevelOfPlayDescription });
            }

            //Add Official Role
            if (!string.IsNullOrEmpty(Assignment.OfficialRoleDescription))
            {
                assignmentDetails.Add(new ListItem { Label = "Role", Value = Assignment.OfficialRoleDescription });
            }

            //Add Status
            if (!string.IsNullOrEmpty(Assignment.AssignmentStatusDescription))
            {
                assignmentDetails.Add(new ListItem { Label = "Status", Value = Assignment.AssignmentStatusDescription });
            }


            // Only ApiUnauthorizedException and ApiException are caught; any other exception from
            // the server calls escapes this async void method.
            try
            {
                // The organization is fetched again on every appearance; its OfficialsModuleMode
                // decides whose flags apply below.
                Organization organization = await ApiHelper.Instance.GetOfficialOrganization();

                // In mode "M" the assignment's own ShowOfficialsAssigned flag decides, and in mode
                // "S" the organization's flag decides. Any other mode shows no officials, and a
                // null mode throws NullReferenceException.
                if ((organization.OfficialsModuleMode.Equals("M") && Assignment.ShowOfficialsAssigned) ||
                   (organization.OfficialsModuleMode.Equals("S") && organization.ShowOfficialsAssigned))
                {


                    //Get Officials
                    List<Assignment> officials = await ApiHelper.Instance.GetGameAssignments(Assignment.OrganizationGameNumber);

                    // An empty list leaves OfficialsVisible false and OfficialDetails as it was.
                    if (officials.Count > 0)
                    {
                        OfficialsVisible = true;

                        // Uses the same "M"/"S" rule as above, applied to the contact-info flags.
                        bool contactInfoVisible = ((organization.OfficialsModuleMode.Equals("M") && Assignment.ShowOfficialsContactInfo) ||
                                                  (organization.OfficialsModuleMode.Equals("S") && organization.ShowOfficialsContactInfo));



                        var officialDetails = new List<ListItem>();
                        foreach (Assignment officialObj in officials)
                        {
                            // With contact info, Value is a multi-line block: the role, then each
                            // present email and phone, each on its own line. For example, role
                            // "Referee" with one email gives "Referee\n" followed by the email.
                            // Without a role, the block starts with a newline.
                            if (contactInfoVisible)
                            {


                                //Add Contact Information
                                StringBuilder sb = new StringBuilder();
                                if (!string.IsNullOrWhiteSpace(officialObj.OfficialRoleDescription))
                                {
                                    sb.Append(officialObj.OfficialRoleDescription);
                                }
                                if (!string.IsNullOrWhiteSpace(officialObj.OfficialEmail))
                                {
                                    sb.Append("\n");
                                    sb.Append(officialObj.OfficialEmail);
                                }
                                if (!string.IsNullOrWhiteSpace(officialObj.OfficialAlternateEmail))
                                {
                                    sb.Append("\n");
                                    sb.Append(officialObj.OfficialAlternateEmail);
                                }
                                if (!string.IsNullOrWhiteSpace(officialObj.PhoneNumber1))
                                {
                                    sb.Append("\n");
                                    sb.Append(officialObj.FormattedPhone1());
                                }
                                if (!string.IsNullOrWhiteSpace(officialObj.PhoneNumber2))
                                {
                                    sb.Append("\n");
                                    sb.Append(officialObj.FormattedPhone2());
                                }
                                officialDetails.Add(new ListItem { Label = officialObj.OfficialFullName, Value = sb.ToString() });
                            }
                            else
                            {
                                // Without contact info, each official's row shows only the role,
                                // which may be null.
                                officialDetails.Add(new ListItem { Label = officialObj.OfficialFullName, Value = officialObj.OfficialRoleDescription });
                            }
                        }

                        // OfficialDetails is published on the main thread because the view binds
                        // to it.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OfficialDetails = officialDetails;
                        });


                    }
                }


                // Replacing a null OfficialDetails with an empty list makes segment 1 show an
                // empty list instead of null.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OfficialDetails == null)
                    {
                        OfficialDetails = new List<ListItem>();
                    }

                    // AssignmentDetails is set here, after the server calls; a thrown
                    // ApiException sets it in the catch below.
                    AssignmentDetails = assignmentDetails;
                });
            }
            catch (ApiUnauthorizedException useEx)
            {
                //Track Error
                var attributes = new Dictionary<string, string> {
                    { "User", CommonHelper.Instance.GetUserId().ToString() },
                };
                // The error is logged with the user id. The alert is awaited before Logout, so the
                // message is dismissed before the session ends.
                Crashes.TrackError(useEx, attributes);

                //Logout
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException aex)
            {
                //Track Error
                var attributes = new Dictionary<string, string> {
                    { "User", CommonHelper.Instance.GetUserId().ToString() },
                };
                // Other service errors are logged with the user id and shown as a generic alert;
                // the page stays open with the details built from the assignment itself.
                Crashes.TrackError(aex, attributes);
                // Assigned directly here rather than posted. On this path OfficialDetails is not
                // replaced, so it can still be null when segment 1 is chosen.
                AssignmentDetails = assignmentDetails;

                //Show Alert
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }

            // Runs after every handled path. Segment 0 shows AssignmentDetails, segment 1 shows
            // OfficialDetails, and any other value leaves ListItems as it was. The Ai flag is
            // cleared here for the whole load.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (SelectedSegment == 0)
                {
                    ListItems = AssignmentDetails;
                }
                else if (SelectedSegment == 1)
                {
                    ListItems = OfficialDetails;
                }
                Ai = false;
            });
        }

        /// <summary>
        /// FreshMvvm passes the navigation data here before the page appears. A non-Assignment
        /// value throws InvalidCastException. A null value leaves Assignment null, and
        /// ViewIsAppearing then throws NullReferenceException on its first access.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
                Assignment = (Assignment)initData;
            else
            {
                Assignment = null;
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command, so every binding gets its own instance.
        /// The command sends ConfirmAssignment for Assignment.Id.
        /// </summary>
        public Command ConfirmAssignmentPressed
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Ai = true;
                        // A true result shows a confirmation naming the game and time, then pops
                        // the page. A false result shows a failure alert and keeps the page open.
                        bool isConfirmed = await ApiHelper.Instance.ConfirmAssignment(Assignment.Id);
                        // Ai is cleared here on a normal return, and in the catch for a service
                        // error.
                        Ai = false;

                        if (isConfirmed)
                        {
                            await Application.Current.MainPage.DisplayAlert("Assignment Confirmed", "You have confirmed the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + ".", "OK");
                            // The pop is non-modal and animated, returning to the page that pushed
                            // this one.
                            await CoreMethods.PopPageModel(false, true);
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Assignment Confirmation Failed", "We were unable to confirm the assignment, please try again later.", "OK");
                        }
                    }
                    catch (ApiUnauthorizedException useEx)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(useEx, attributes);

                        //Logout
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException aex)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(aex, attributes);
                        Ai = false;

                        //Show Alert
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// The service is called only after the user picks "Reject" in the prompt. Picking "Cancel"
        /// does nothing, and the Ai flag is untouched.
        /// </summary>
        public Command RejectAssignmentPressed
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Confirm Rejection", "Are you sure you want to reject the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + "?", "Reject", "Cancel"))
                        {
                            Ai = true;
                            // A true result shows a confirmation and pops the page; a false result
                            // shows a failure alert and keeps the page open.
                            bool isRejected = await ApiHelper.Instance.RejectAssignment(Assignment.Id);
                            Ai = false;

                            if (isRejected)
                            {
                                await Application.Current.MainPage.DisplayAlert("Rejection Confirmed", "You have rejected the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + ".", "OK");
                                await CoreMethods.PopPageModel(false, true);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Assignment Rejection Failed", "We were unable to reject the assignment, please try again later.", "OK");
                            }
                        }
                    }
                    catch (ApiUnauthorizedException useEx)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(useEx, attributes);

                        //Logout
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException aex)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(aex, attributes);
                        Ai = false;

                        //Show Alert
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// Same flow as rejection: confirm in a prompt, then call DeleteAssignment for
        /// Assignment.Id and pop on a true result.
        /// </summary>
        public Command DeleteAssignmentPressed
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Confirm Deletion", "Are you sure you want to delete the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + "?", "Delete", "Cancel"))
                        {
                            Ai = true;
                            // A false result keeps the page open with a failure alert.
                            bool isDeleted = await ApiHelper.Instance.DeleteAssignment(Assignment.Id);
                            Ai = false;

                            if (isDeleted)
                            {
                                await Application.Current.MainPage.DisplayAlert("Deletion Confirmed", "You have deleted the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + ".", "OK");
                                await CoreMethods.PopPageModel(false, true);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Assignment Deletion Failed", "We were unable to delete the assignment, please try again later.", "OK");
                            }
                        }
                    }
                    catch (ApiUnauthorizedException useEx)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(useEx, attributes);

                        //Logout
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException aex)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(aex, attributes);
                        Ai = false;

                        //Show Alert
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// The request runs in this order: check that the game still has open spots, build the
        /// request, count the official's requests for that day when a daily limit applies, check
        /// the limit, choose auto-confirm, then create the assignment.
        /// </summary>
        public Command RequestAssignmentPressed
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // Disabling the request stops a second tap from starting a parallel
                        // request while this one runs.
                        Ai = true;
                        RequestEnabled = false;

                        int officialId = CommonHelper.Instance.GetOfficialId();
                        int organizationId = CommonHelper.Instance.GetOrganizationId();
                        Organization organization = await ApiHelper.Instance.GetOfficialOrganization();
                        int gameNumber = Assignment.OrganizationGameNumber;

                        // A false result skips building the request and shows the generic "try
                        // again later" failure.
                        bool gameAvailable = await ApiHelper.Instance.GetAvailableOfficialsForGame(gameNumber);

                        if (gameAvailable)
                        {
                            PostRequest assignment = new PostRequest();
                            assignment.OfficialId = officialId;
                            assignment.OrganizationId = organizationId;
                            assignment.OfficialApprovedForId = Assignment.OfficialApprovedForId;
                            assignment.ApprovedForProfileItemId = Assignment.ApprovedForProfileItemId;
                            assignment.IsAdminAssign = false;
                            assignment.HasGameChanged = false;
                            // The request starts with status 2; the auto-confirm branch below
                            // changes it to 3.
                            assignment.AssignmentStatusId = 2;
                            assignment.OfficialRoleId = Assignment.OfficialRoleId;
                            assignment.OrganizationGameNumber = gameNumber;
                            assignment.GameDateTime = Assignment.GameDateTime;
                            assignment.GameEndDateTime = Assignment.GameEndDateTime;
                            // GameLocation is dereferenced without a check, so a null location
                            // throws NullReferenceException here, and this command does not catch
                            // it.
                            assignment.GameLocationId = Assignment.GameLocation.Id;

                            // Looked up by the assignment's LocationAssociatedOrganizationId. The
                            // code allows a null result, in which case only the organization's own
                            // limits apply.
                            AssociatedOrganization associatedOrganizationObj = await ApiHelper.Instance.GetOfficialLocationAssociatedOrganization(Assignment.LocationAssociatedOrganizationId);

                            // The count stays 0 unless a limit applies. Because && binds tighter
                            // than ||, counting runs when the associated organization exists with
                            // a nonzero MaxRequestsPerDay, or when the organization's own
                            // MaxRequestsPerDay is nonzero.
                            int assignmentCount = 0;

                            //Get all official's assignments and count assignments for the assignment date
                            if (associatedOrganizationObj != null && associatedOrganizationObj.MaxRequestsPerDay != 0 || organization.MaxRequestsPerDay != 0)
                            {
                                List<Assignment> assignments = await ApiHelper.Instance.GetOfficialAssignments();

                                foreach (Assignment assignmentObj in assignments)
                                {
                                    // Only statuses 1, 2 and 3 are counted. For example, two
                                    // status-2 assignments and one status-4 assignment on the
                                    // game's date give a count of 2.
                                    if (assignmentObj.AssignmentStatusId == 1 ||
                                        assignmentObj.AssignmentStatusId == 2 ||
                                        assignmentObj.AssignmentStatusId == 3)
                                    {
                                        // Only the date parts are compared, so any time of day on
                                        // the same calendar date counts.
                                        if (assignmentObj.GameDateTime.Date == assignment.GameDateTime.Date)
                                        {
                                            assignmentCount++;
                                        }
                                    }
                                }
                            }

                            //Check if the assignment limit has been reached
                            if (associatedOrganizationObj != null && (associatedOrganizationObj.MaxRequestsPerDay == 0 || associatedOrganizationObj.MaxRequestsPerDay > assignmentCount) && organization.OfficialsModuleMode.Equals("M") ||
                                (organization.MaxRequestsPerDay == 0 || organization.MaxRequestsPerDay > assignmentCount) && organization.OfficialsModuleMode.Equals("S"))
                            {

                                // This point is reached only when the limit check passed. In mode
                                // "M" the associated organization must exist and allow another
                                // request; in mode "S" the organization must. A limit of 0 means
                                // no limit. For example, mode "S" with a limit of 2 and a count of
                                // 2 fails because 2 > 2 is false.
                                if (associatedOrganizationObj != null && associatedOrganizationObj.AutoConfirmRequest && organization.OfficialsModuleMode.Equals("M") ||
                                   organization.AutoConfirmRequest && organization.OfficialsModuleMode.Equals("S"))
                                {
                                    // Auto-confirm follows the same mode rule: the associated
                                    // organization's flag in mode "M", the organization's flag in
                                    // mode "S".
                                    assignment.IsAutoConfirm = true;
                                    assignment.ConfirmedDateTime = DateTime.Now;
                                    assignment.AssignmentStatusId = 3; //Confirmed
                                }
                                else
                                {
                                    // ConfirmedDateTime is set to the current local time in both
                                    // branches; only IsAutoConfirm and the status differ.
                                    assignment.IsAutoConfirm = false;
                                    assignment.ConfirmedDateTime = DateTime.Now;
                                }

                                // A result of 0 is shown as "availability has changed" and keeps
                                // the page open; any other value is a success and pops the page.
                                int result = await ApiHelper.Instance.CreateOfficialAssignment(assignment);
                                Ai = false;
                                // The busy state is restored before the alerts are awaited, so the
                                // buttons return to normal while the alert is on screen.
                                RequestEnabled = true;


                                if (result == 0)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Assignment Request Failed", "The availability of the game has recently changed.", "OK");
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Assignment Requested", "You have requested the assignment " + Assignment.GameDescription + " for " + Assignment.GameTimeFormatted + ".", "OK");
                                    await CoreMethods.PopPageModel(false, true);
                                }
                            }
                            else
                            {
                                // The daily limit was reached, or the mode was neither "M" nor
                                // "S". The request is not sent, and the button is enabled again.
                                Ai = false;
                                RequestEnabled = true;
                                await Application.Current.MainPage.DisplayAlert("Assignment Request Failed", "Your request was not successful. You have reached your maximum games for this day.", "OK");
                            }
                        }
                        else
                        {
                            // The game reported no open spots, so no request is built or sent.
                            Ai = false;
                            RequestEnabled = true;

                            await Application.Current.MainPage.DisplayAlert("Assignment Request Failed", "We were unable to request the assignment, please try again later.", "OK");
                        }
                    }
                    catch (ApiUnauthorizedException useEx)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(useEx, attributes);

                        //Logout
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        CommonHelper.Instance.Logout();
                    }
                    catch (ApiException aex)
                    {
                        //Track Error
                        var attributes = new Dictionary<string, string> {
                            { "User", CommonHelper.Instance.GetUserId().ToString() },
                        };
                        Crashes.TrackError(aex, attributes);
                        // Restores the Ai flag and the request button so the user can retry after
                        // a service error.
                        Ai = false;
                        RequestEnabled = true;

                        //Show Alert
                        await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                    }
                });
            }
        }

        /// <summary>
        /// After the user agrees in a prompt, this opens the platform maps app with Address as the
        /// search query.
        /// </summary>
        public Command AddressTapped
        {
            get
            {
                return new Command(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert("Open Maps", "Would you like to view this location in maps?", "Yes", "No"))
                    {
                        try
                        {
                            string url = "";
                            // Address is percent-encoded for the query string; a space becomes %20
                            // and a comma becomes %2C. A null Address gives an empty query.
                            string query = Uri.EscapeDataString(Address ?? "");
                            // iOS uses the Apple maps URL and Android the Google maps URL. On any
                            // other platform the url stays empty.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                url = $"http://maps.apple.com/maps?q={query}";
                            }
                            else if (Device.RuntimePlatform == "Android")
                            {
                                url = $"http://maps.google.com/maps?q={query}";
                            }
                            // Any exception from the launch is caught and shown with the generic
                            // service-error alert.
                            await Launcher.OpenAsync(url);
                        }
                        catch
                        {
                            //Show Alert
                            await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
                        }
                    }
                });
            }
        }
    }
}
