/*
 * Drives a game-request search screen: on first appearance it loads location and role lists from
 * the API, adds a level-of-play list from CommonHelper, puts an Id 0 "All" entry first in each
 * list, and creates a default Filter for today. The search command copies that Filter and the
 * current organization and official ids into a PostRequestFilter. It fetches available games and,
 * when asked, unavailable ones too, then opens the assignments page with the same Filter. API
 * failures are logged to App Center with the user id and shown as alerts, and an unauthorized
 * error also logs the user out.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Newtonsoft.Json;
using Syncfusion.Licensing;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
    public class RequestsPageModel : FreshBasePageModel
    {
        private RequestFilter _filter;
        /// <summary>
        /// Filter holds the user's search choices and stays null until the first appearance builds
        /// it; the search command reads its Role, LevelOfPlay and Location, so searching relies on
        /// that setup having finished.
        /// </summary>
        public RequestFilter Filter
        {
            get => _filter;

            set
            {
                if (Equals(_filter, value))
                {
                    return;
                }

                _filter = value;
                RaisePropertyChanged();
            }
        }

        private bool _ai;
        /// <summary>
        /// Ai is set true while API work runs and back to false when that work ends, for the view
        /// to bind to.
        /// </summary>
        public bool Ai
        {
            get => _ai;

            set
            {
                if (_ai == value)
                {
                    return;
                }

                _ai = value;
                RaisePropertyChanged();
            }
        }

        private List<Location> _locations;
        public List<Location> Locations
        {
            get => _locations;

            set
            {
                // List<T> compares by reference, so only a new list instance notifies the view;
                // changing the existing list in place raises no notification.
                if (Equals(_locations, value))
                {
                    return;
                }

                _locations = value;
                RaisePropertyChanged();
            }
        }

        private List<OfficialRole> _roles;
        public List<OfficialRole> Roles
        {
            get => _roles;

            set
            {
                if (Equals(_roles, value))
                {
                    return;
                }

                _roles = value;
                RaisePropertyChanged();
            }
        }

        private List<LevelOfPlay> _levelsOfPlay;
        public List<LevelOfPlay> LevelsOfPlay
        {
            get => _levelsOfPlay;

            set
            {
                if (Equals(_levelsOfPlay, value))
                {
                    return;
                }

                _levelsOfPlay = value;
                RaisePropertyChanged();
            }
        }

        public RequestsPageModel()
        {
            
        }
        
        /// <summary>
        /// Runs on every appearance, but the lists and Filter are built only while Filter is null,
        /// so coming back from the results page keeps the user's earlier criteria.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                Ai = true;

                if (Filter == null)
                {
                    // Each list starts with an Id 0 "All" entry, which is why the default Filter
                    // uses index 0 for all three pickers; the fetched entries follow from index 1.
                    var locations = new List<Location>
                    {
                        new Location{ Id = 0, LocationName = "All Locations"}
                    };
                    locations.AddRange(await ApiHelper.Instance.GetOfficialOrganizationLocations());
                    Locations = locations;
                    
                    var roles = new List<OfficialRole>
                    {
                        new OfficialRole { Id = 0, RoleName = "All Roles"}
                    };
                    roles.AddRange(await ApiHelper.Instance.GetOfficialApprovedForRoles());
                    Roles = roles;
                
                    var levelsOfPlay = new List<LevelOfPlay>
                    {
                        new LevelOfPlay(0, "All Types")
                    };
                    levelsOfPlay.AddRange(CommonHelper.Instance.GetLevelsOfPlay());
                    LevelsOfPlay = levelsOfPlay;

                    // ShowUnavailable = 1 makes a search include unavailable games unless the user
                    // changes it.
                    Filter = new RequestFilter
                    {
                        GameDate = DateTime.Today,
                        ShowUnavailable = 1,
                        LoPIndex = 0,
                        RoleIndex = 0,
                        LocationIndex = 0
                    };
                }
                
                Ai = false;
            }
            catch (ApiUnauthorizedException ex)
            {
                // The user id is attached to the error report so it can be tied to an account.
                var properties = new Dictionary<string, string>{ { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, 
                    CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ex)
            {
                // Ai must be reset here because the exception skipped the line that clears it at
                // the end of the try block.
                Ai = false;
                var properties = new Dictionary<string, string>{ { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }

        /// <summary>
        /// Expression-bodied property: each read builds a new Command, so no state is kept between
        /// presses.
        /// </summary>
        public Command SearchButtonPressed => new Command(async () =>
        {
            try
            {
                Ai = true;
                // The request combines the stored organization and official ids with the chosen
                // criteria; an Id of 0 for role, level or location is the "All" entry.
                var filter = new PostRequestFilter();
                filter.OrganizationId = CommonHelper.Instance.GetOrganizationId();
                filter.OfficialId = CommonHelper.Instance.GetOfficialId();
                filter.NarrowByDate = Filter.NarrowByDate;
                filter.GameDate = Filter.GameDate;
                filter.OfficialRoleId = Filter.Role.Id;
                filter.LevelOfPlayId = Filter.LevelOfPlay.Id;
                filter.LocationId = Filter.Location.Id;
                var assignments = await ApiHelper.Instance.GetAvailableGamesForOfficial(filter);

                // The unavailable games are appended after the available ones using the same
                // request, so 3 available and 2 unavailable give 5 entries.
                if (Filter.ShowUnavailable == 1)
                {
                    assignments.AddRange(await ApiHelper.Instance.GetUnavailableGamesForOfficial(filter));
                }
                
                Ai = false;
                // With no games the user stays on this page with guidance; otherwise the Filter
                // itself, not the request object, is handed to RequestedAssignmentsPageModel.
                if (assignments.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("No Games Found", 
                        "Make sure your Search criteria above is for All Locations, All Roles and All Types " +
                        "with no Game Date, then click Search. If there are still no games it means there are no " +
                        "games for you to officiate at this time.", "OK");
                    return;
                }
                
                await CoreMethods.PushPageModel<RequestedAssignmentsPageModel>(Filter);
            }
            catch (ApiUnauthorizedException ex)
            {
                var properties = new Dictionary<string, string>{ { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, 
                    CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ex)
            {
                Ai = false;
                var properties = new Dictionary<string, string>{ { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        });
    }
}
