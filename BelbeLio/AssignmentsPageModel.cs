using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Page model for the official's own assignments; loads them on each appearance and on pull to
    /// refresh, and shows the confirmed, pending or requested ones, all or upcoming only, as the two
    /// segment controls choose.
    /// </summary>
    public class AssignmentsPageModel : FreshBasePageModel
    {
        // AssignmentStatusId values of the official's own assignments: 1 pending (assigned by the
        // organization, waiting for the official to accept), 2 requested by the official, 3
        // confirmed. Any other status (such as a rejected assignment) is in none of the segments.
        private const int STATUS_PENDING = 1;
        private const int STATUS_REQUESTED = 2;
        private const int STATUS_CONFIRMED = 3;

        /// <summary>
        /// Every assignment of the last load; the segments select from it without a service call.
        /// </summary>
        private List<Assignment> _allAssignments;

        private List<Assignment> _assignments;
        public List<Assignment> Assignments { get => _assignments; set
            {
                if (Equals(_assignments, value))
                {
                    return;
                }
                _assignments = value;
                RaisePropertyChanged(nameof(Assignments));
            }
        }

        private bool _noAssignments;
        public bool NoAssignments { get => _noAssignments; set
            {
                if (_noAssignments == value)
                {
                    return;
                }
                _noAssignments = value;
                // YesAssignments is derived from NoAssignments, so both are raised.
                RaisePropertyChanged(nameof(YesAssignments));
                RaisePropertyChanged(nameof(NoAssignments));
            }
        }
        public bool YesAssignments => !NoAssignments;

        private string _noAssignmentsText;
        public string NoAssignmentsText { get => _noAssignmentsText; set
            {
                if (string.Equals(_noAssignmentsText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _noAssignmentsText = value;
                RaisePropertyChanged(nameof(NoAssignmentsText));
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing { get => _isRefreshing; set
            {
                if (_isRefreshing == value)
                {
                    return;
                }
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        private int _selectedTypeSegment;
        /// <summary>
        /// 0 Confirmed, 1 Pending, 2 Requested.
        /// </summary>
        public int SelectedTypeSegment { get => _selectedTypeSegment; set
            {
                if (_selectedTypeSegment == value)
                {
                    return;
                }
                _selectedTypeSegment = value;
                RaisePropertyChanged(nameof(SelectedTypeSegment));
                Device.BeginInvokeOnMainThread(SelectAssignments);
            }
        }

        private int _selectedTimeSegment;
        /// <summary>
        /// 0 All, 1 Upcoming (games from today on).
        /// </summary>
        public int SelectedTimeSegment { get => _selectedTimeSegment; set
            {
                if (_selectedTimeSegment == value)
                {
                    return;
                }
                _selectedTimeSegment = value;
                RaisePropertyChanged(nameof(SelectedTimeSegment));
                Device.BeginInvokeOnMainThread(SelectAssignments);
            }
        }

        public AssignmentsPageModel()
        {
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Reset without a change notification, so the assignment opened last can be opened
            // again after coming back.
            _selectedAssignment = null;

            // Reloaded on each appearance, so a confirm, reject or delete on the assignment page
            // shows when it pops back here.
            await LoadAssignments();
        }

        public Command RefreshCommand => new Command(async () => await LoadAssignments());

        private async System.Threading.Tasks.Task LoadAssignments()
        {
            try
            {
                IsRefreshing = true;
                _allAssignments = await ApiHelper.Instance.GetOfficialAssignments();
            }
            catch (ApiUnauthorizedException u)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(u, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ae)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ae, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
            // After an error the previous load's assignments (or none) are shown.
            Device.BeginInvokeOnMainThread(() =>
            {
                SelectAssignments();
                IsRefreshing = false;
            });
        }

        /// <summary>
        /// Fills Assignments from the last load for the chosen segments, in game time order.
        /// </summary>
        private void SelectAssignments()
        {
            int statusId;
            string typeText;
            switch (SelectedTypeSegment)
            {
                case 1:
                    statusId = STATUS_PENDING;
                    typeText = "Pending";
                    break;
                case 2:
                    statusId = STATUS_REQUESTED;
                    typeText = "Requested";
                    break;
                default:
                    statusId = STATUS_CONFIRMED;
                    typeText = "Confirmed";
                    break;
            }

            var selected = (_allAssignments ?? new List<Assignment>())
                .Where(a => a.AssignmentStatusId == statusId)
                .Where(a => SelectedTimeSegment == 0 || a.GameDateTime >= DateTime.Today)
                .OrderBy(a => a.GameDateTime)
                .ToList();

            if (selected.Count == 0)
            {
                NoAssignmentsText = SelectedTimeSegment == 0 ? "No " + typeText + " Assignments" : "No Upcoming " + typeText + " Assignments";
                NoAssignments = true;
            }
            else
            {
                NoAssignments = false;
            }
            Assignments = selected;
        }

        private Assignment _selectedAssignment;
        public Assignment SelectedAssignment { get => _selectedAssignment; set
            {
                if (Equals(_selectedAssignment, value))
                {
                    return;
                }
                _selectedAssignment = value;
                RaisePropertyChanged(nameof(SelectedAssignment));
                if (value != null)
                {
                    // The assignment page shows Accept for "Pending", Cancel for "Requested" and
                    // no button for anything else.
                    switch (value.AssignmentStatusId)
                    {
                        case STATUS_PENDING:
                            value.AssignmentType = "Pending";
                            break;
                        case STATUS_REQUESTED:
                            value.AssignmentType = "Requested";
                            break;
                        default:
                            value.AssignmentType = "Confirmed";
                            break;
                    }
                    AssignmentSelected.Execute(value);
                }
            }
        }
        public Command<Assignment> AssignmentSelected => new Command<Assignment>(async (assignment) =>
            await CoreMethods.PushPageModel<EditAssignmentPageModel>(assignment, false, true));
    }
}
