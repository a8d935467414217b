/*
 * Lists the games an official can request, using a RequestFilter passed in as init data. On each
 * appearance it combines that filter with the organization and official ids from CommonHelper,
 * fetches available games, and adds unavailable games when the filter asks for them. The results
 * go into one "Available Requests" group inside Assignments. An empty result pops the page after
 * an alert. Selecting a game opens EditAssignmentPageModel with it.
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
    public class RequestedAssignmentsPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Set only through Init. ViewIsAppearing reads it and its Role, LevelOfPlay and Location
        /// without null checks, so these must be set before the page appears.
        /// </summary>
        private RequestFilter _filter;
        private RequestFilter Filter { get => _filter; set
            {
                if (Equals(_filter, value))
                {
                    return;
                }
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
            }
        }

        /// <summary>
        /// The single heading group; it is also the sole element of Assignments.
        /// </summary>
        private HeaderList<Assignment> _requestedAssignments;
        public HeaderList<Assignment> RequestedAssignments { get => _requestedAssignments; set
            {
                if (Equals(_requestedAssignments, value))
                {
                    return;
                }
                _requestedAssignments = value;
                RaisePropertyChanged(nameof(RequestedAssignments));
            }
        }

        /// <summary>
        /// Grouped source for the page. A new list is built on every load, so the setter always
        /// sees a new reference and notifies.
        /// </summary>
        private List<HeaderList<Assignment>> _assignments;
        public List<HeaderList<Assignment>> Assignments { get => _assignments; set
            {
                if (Equals(_assignments, value))
                {
                    return;
                }
                _assignments = value;
                RaisePropertyChanged(nameof(Assignments));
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

        public RequestedAssignmentsPageModel()
        {
        }


        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                // Writes the backing field directly, so no change notice is sent. Clearing it lets
                // the same game be selected again after returning from the edit page.
                _selectedAssignment = null;

                IsRefreshing = true;
                
                var assignments = new List<HeaderList<Assignment>>();

                var filter = new PostRequestFilter {OrganizationId = CommonHelper.Instance.GetOrganizationId(), OfficialId = CommonHelper.Instance.GetOfficialId(), NarrowByDate = Filter.NarrowByDate, GameDate = Filter.GameDate, OfficialRoleId = Filter.Role.Id, LevelOfPlayId = Filter.LevelOfPlay.Id, LocationId = Filter.Location.Id };
                var requestedAssignments = await ApiHelper.Instance.GetAvailableGamesForOfficial(filter);

                // The value 1 appends unavailable games, fetched with the same filter, to the
                // available ones in one list.
                if (Filter.ShowUnavailable == 1)
                {
                    requestedAssignments.AddRange(await ApiHelper.Instance.GetUnavailableGamesForOfficial(filter));
                }

                // With no games, the page is popped and nothing more is built.
                if (requestedAssignments.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("No Games Found", "Make sure your Search criteria above is for All Locations, All Roles and All Types with no Game Date, then click Search. If there are still no games it means there are no games for you to officiate at this time.", "OK");
                    await CoreMethods.PopPageModel(false, true);
                    return;
                }

                // Every game, available or not, goes under this one heading.
                RequestedAssignments = new HeaderList<Assignment> { Heading = "Available Requests" };
                RequestedAssignments.AddRange(requestedAssignments);
                assignments.Add(RequestedAssignments);
                
                Assignments = assignments;
                // IsRefreshing is cleared here on success, and in the catch for a service error.
                IsRefreshing = false;
            }
            catch (ApiUnauthorizedException u)
            {
                // Unauthorized errors are logged with the user id and end in logout.
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(u, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ae)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ae, properties);
                // Cleared before the alert is awaited, so the refresh indicator stops while the
                // message is shown.
                IsRefreshing = false;
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }

        /// <summary>
        /// The cast throws if the init data is not a RequestFilter; null init data leaves Filter
        /// null.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
            {
                Filter = (RequestFilter)initData;
            }
            else
            {
                Filter = null;
            }
        }

        private Assignment _selectedAssignment;
        public Assignment SelectedAssignment
        {
            get => _selectedAssignment; set
            {
                if (Equals(_selectedAssignment, value))
                {
                    return;
                }
                _selectedAssignment = value;
                RaisePropertyChanged(nameof(SelectedAssignment));
                if (value != null)
                {
                    // Every selected game is marked "Available", including ones added from the
                    // unavailable fetch.
                    value.AssignmentType = "Available";
                    AssignmentSelected.Execute(value);
                }
            }
        }
        /// <summary>
        /// Pushes non-modally with animation, passing the assignment as init data.
        /// </summary>
        public Command<Assignment> AssignmentSelected => new Command<Assignment>(async (assignment) =>
            await CoreMethods.PushPageModel<EditAssignmentPageModel>(assignment, false, true));
    }
}
