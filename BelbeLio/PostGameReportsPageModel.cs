/*
 * Shows an official's post-game reports, split into pending and submitted, with a segment index
 * choosing which list is bound to Reports. On each appearance it fetches the reports through
 * ApiHelper, sorts them by their submitted and not-submitted flags, then on the main thread stores
 * both lists and calls SelectReports. SelectReports either exposes the chosen list or sets
 * NoReports with a message. Changing SelectedTypeSegment reruns that choice from the cached lists
 * without fetching again, and picking a report navigates to EditPostGameReportPageModel.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Xamarin.Forms;

namespace BelbeLio
{
    public class PostGameReportsPageModel : FreshBasePageModel 
    {
        /// <summary>
        /// List bound to the page: either PendingReports or SubmittedReports by reference, or null
        /// when the chosen list is empty.
        /// </summary>
        private List<Assignment> _reports;
        public List<Assignment> Reports { get => _reports; set
            {
                if (Equals(_reports, value))
                {
                    return;
                }
                _reports = value;
                RaisePropertyChanged(nameof(Reports));
            }
        }

        #region Pending/Submitted

        private List<Assignment> _pendingReports;
        public List<Assignment> PendingReports { get => _pendingReports; set
            {
                if (Equals(_pendingReports, value))
                {
                    return;
                }
                _pendingReports = value;
                RaisePropertyChanged(nameof(PendingReports));
            }
        }

        private List<Assignment> _submittedReports;
        public List<Assignment> SubmittedReports { get => _submittedReports; set
            {
                if (Equals(_submittedReports, value))
                {
                    return;
                }
                _submittedReports = value;
                RaisePropertyChanged(nameof(SubmittedReports));
            }
        }
        #endregion

        private bool _noReports;
        /// <summary>
        /// YesReports is computed from this flag, so both names are announced whenever the flag
        /// flips.
        /// </summary>
        public bool NoReports { get => _noReports; set
            {
                if (_noReports == value)
                {
                    return;
                }
                _noReports = value;
                RaisePropertyChanged(nameof(YesReports));
                RaisePropertyChanged(nameof(NoReports));
            }
        }
        public bool YesReports => !NoReports;

        private string _noReportsText;
        public string NoReportsText { get => _noReportsText; set
            {
                if (string.Equals(_noReportsText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _noReportsText = value;
                RaisePropertyChanged(nameof(NoReportsText));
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

        /// <summary>
        /// Zero selects pending reports; any other value selects submitted ones.
        /// </summary>
        private int _selectedTypeSegment;
        public int SelectedTypeSegment { get => _selectedTypeSegment; set
            {
                if (_selectedTypeSegment == value)
                {
                    return;
                }
                _selectedTypeSegment = value;
                RaisePropertyChanged(nameof(SelectedTypeSegment));
                // Reports is cleared before reselecting, so switching always sends a change
                // notice. If the chosen list is empty it stays null; for example, segment 1 with
                // no submitted reports leaves Reports null, NoReportsText as the submitted message
                // and NoReports true.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsRefreshing = true;
                    Reports = null;
                    SelectReports();
                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Reads the cached lists only and never calls the service, so both tab switches and the
        /// end of ViewIsAppearing go through it. NoReports is cleared only on the success path,
        /// after Reports has been assigned.
        /// </summary>
        private void SelectReports()
        {
            switch (SelectedTypeSegment)
            {
                case 0:
                    if (PendingReports == null || PendingReports.Count == 0)
                    {
                        NoReportsText = "No Pending Post Game Reports";
                        NoReports = true;
                        return;
                    }
                    Reports = PendingReports;
                    break;
                default:
                    if (SubmittedReports == null || SubmittedReports.Count == 0)
                    {
                        NoReportsText = "No Submitted Post Game Reports";
                        NoReports = true;
                        return;
                    }
                    Reports = SubmittedReports;
                    break;
            }
            NoReports = false;
        }

        public PostGameReportsPageModel()
        {

        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            try
            {
                IsRefreshing = true;
                var reports = await ApiHelper.Instance.GetOfficialGameReports();
                var submittedReports = new List<Assignment>();
                var pendingReports = new List<Assignment>();
                // A report with neither flag set goes into neither list and is not shown on either
                // segment.
                foreach (var report in reports)
                {
                    if (report.GameReportSubmitted)
                    {
                        submittedReports.Add(report);
                    }
                    else if (report.GameReportNotSubmitted)
                    {
                        pendingReports.Add(report);
                    }
                }
                // Queued ahead of the SelectReports call at the end of the method, so the
                // selection reads the lists just fetched.
                Device.BeginInvokeOnMainThread(() => {
                    PendingReports = pendingReports;
                    SubmittedReports = submittedReports;
                    });

                
            }
            catch (ApiUnauthorizedException u)
            {
                // Unauthorized errors are reported with the user id, an alert is shown, and the
                // user is logged out.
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
            // Runs on both success and caught errors. After an error it works from whatever lists
            // an earlier load left, or shows the empty message if none loaded.
            Device.BeginInvokeOnMainThread(() => { SelectReports();
                IsRefreshing = false;
            });
        }

        private Assignment _selectedReport;
        public Assignment SelectedReport { get => _selectedReport; set
            {
                if (Equals(_selectedReport, value))
                {
                    return;
                }
                _selectedReport = value;
                RaisePropertyChanged(nameof(SelectedReport));
                if (value != null)
                {
                    // The report is marked "Available" before being handed to the next page model.
                    // Because the setter returns early on an equal value, only a change of
                    // selection triggers navigation.
                    value.AssignmentType = "Available";
                    ReportSelected.Execute(value);
                }
            }
        }
        /// <summary>
        /// Pushes non-modally with animation, passing the report as init data.
        /// </summary>
        public Command<Assignment> ReportSelected => new Command<Assignment>(async (report) =>
            await CoreMethods.PushPageModel<EditPostGameReportPageModel>(report, false, true));
    }
}
