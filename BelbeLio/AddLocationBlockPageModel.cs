/*
 * Lets an official block one of their organization's locations. When the page appears,
 * GetLocations fetches the official's existing location blocks and the organization's locations
 * from ApiHelper, and keeps in FilteredLocations only the locations with no block yet. That list
 * feeds the picker bound to SelectedLocation. BlockLocationButtonPressed posts a PostLocationBlock
 * for the selected location and pops back to the previous page on success. Both paths send API
 * failures to App Center Crashes with the user id and show a shared CommonHelper alert; an
 * unauthorized response also logs the user out.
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
    public class AddLocationBlockPageModel : FreshBasePageModel
    {

        /// <summary>
        ///  Saving State
        /// </summary>
        /// <value>bool</value>
        bool _isSaving;
        /// <summary>
        /// Set true when the block button is pressed; every handled outcome of the save command
        /// clears it, either before or after its alert. GetLocations never touches it.
        /// </summary>
        public bool Ai
        {
            get => _isSaving;

            set
            {
                // Skipping equal values keeps PropertyChanged from firing when a binding writes
                // back the same value.
                if (_isSaving == value)
                {
                    return;
                }

                _isSaving = value;
                RaisePropertyChanged(nameof(Ai));
            }
        }

        /// <summary>
        ///  Location choices, compared to those sent from the API
        /// </summary>
        /// <value>List of Location</value>
        List<Location> _filteredLocations;
        /// <summary>
        /// GetLocations assigns a whole new list on each load. List equality is by reference, so
        /// the setter always raises the change and the picker rebinds.
        /// </summary>
        public List<Location> FilteredLocations
        {
            get => _filteredLocations;

            set
            {
                if (Equals(_filteredLocations, value))
                {
                    return;
                }

                _filteredLocations = value;
                RaisePropertyChanged(nameof(FilteredLocations));
            }
        }

        /// <summary>
        ///  Selected Location for the picker
        /// </summary>
        /// <value>Location</value>
        Location _selectedLocation;
        /// <summary>
        /// Null until the user picks a location; the save command treats null, or a location with
        /// Id 0, as no selection.
        /// </summary>
        public Location SelectedLocation
        {
            get => _selectedLocation;

            set
            {
                if (Equals(_selectedLocation, value))
                {
                    return;
                }

                _selectedLocation = value;
                RaisePropertyChanged(nameof(SelectedLocation));
            }
        }

        /// <summary>
        ///  When the view is appearing, load the locations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The returned bool is ignored. Because this override is async void, the page shows
            // before the locations arrive, and FilteredLocations keeps its previous value until
            // the calls finish (null on the first load).
            await GetLocations();
        }

        /// <summary>
        ///  Obtain available locations
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GetLocations()
        {
            // The two requests run one after the other. If either throws one of the caught API
            // exceptions, FilteredLocations is left unchanged.
            try
            {
                // Get the existing location blocks
                List<OfficialLocationAvailability> locationBlocks = await ApiHelper.Instance.GetOfficialLocationBlocks();

                // Get the organization's locations
                List<Location> organizationLocations = await ApiHelper.Instance.GetOfficialOrganizationLocations();

                // filter them
                var filtered = new List<Location>();

                // Each organization location is checked against every existing block by
                // LocationId. For example, locations with Ids 3, 5 and 8 and a single block on 5
                // leave 3 and 8. With no blocks every location is kept, and duplicates in the
                // organization list stay duplicated.
                foreach (Location location in organizationLocations)
                {
                    bool alreadyBlocked = false;
                    foreach (OfficialLocationAvailability blocked in locationBlocks)
                    {
                        if (blocked.LocationId == location.Id)
                        {
                            alreadyBlocked = true;
                            // One matching block is enough to exclude the location, so the inner
                            // scan stops there.
                            break;
                        }
                    }

                    if (!alreadyBlocked)
                    {
                        filtered.Add(location);
                    }
                }

                // Set the filtered data
                FilteredLocations = filtered;
            }
            catch (ApiUnauthorizedException e)
            {
                // The user id is attached so the error report can be tied to the account. The
                // alert is awaited, so Logout runs only after the user dismisses it.
                var attributes = new Dictionary<string, string>
                    {
                        {"User", CommonHelper.Instance.GetUserId().ToString()},
                    };
                Crashes.TrackError(e, attributes);
                await Application.Current.MainPage.DisplayAlert(
                    CommonHelper.UNAUTHORIZED_LOGOUT_HEADER,
                    CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE,
                    CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON
                );
                CommonHelper.Instance.Logout();
            }
            catch (ApiException e)
            {
                var attributes = new Dictionary<string, string>
                    {
                        {"User", CommonHelper.Instance.GetUserId().ToString()},
                    };
                Crashes.TrackError(e, attributes);
                await Application.Current.MainPage.DisplayAlert(
                    CommonHelper.SERVICE_ERROR_HEADER,
                    CommonHelper.SERVICE_ERROR_MESSAGE,
                    CommonHelper.SERVICE_ERROR_BUTTON
                );
            }
            // Returns true on every path, including after a caught API error.
            return true;
        }

        /// <summary>
        ///  On button press, validate data and save
        /// </summary>
        /// <returns></returns>
        public Command BlockLocationButtonPressed => new Command(async () =>
        {
            // The flag is raised before validation, so it also covers the validation alert below.
            Ai = true;

            // Rather than using alert chains lets validate and see if there are any errors, spit them out to an alert, and continue.
            if (SelectedLocation == null || SelectedLocation.Id == 0)
            {
                // A location with Id 0 counts as no selection. The flag is cleared only after the
                // user dismisses this alert.
                await Application.Current.MainPage.DisplayAlert("Location Not Blocked", "Please select a location to block.", "OK");
                Ai = false;
                return;
            }

            else
            {

                // A new block is built on each press, so nothing from an earlier attempt carries
                // over.
                PostLocationBlock block = new PostLocationBlock();

                // Set required Block info
                block.OfficialId = CommonHelper.Instance.GetOfficialId();
                block.LocationId = SelectedLocation.Id;
                // This page only adds blocks, so IsBlocked is always true.
                block.IsBlocked = true;

                // Send the block
                try
                {

                    // A false result gets the communication-failure alert below. The two API
                    // exception types are handled by the catch blocks instead.
                    var response = await ApiHelper.Instance.PostOfficialLocationBlock(block);

                    Ai = false;
                    // If the request is successful lets push back on to the stack and refresh the Location Block page
                    if (response)
                    {
                        // SelectedLocation is still set at this point, so its description can be
                        // quoted in the confirmation.
                        await Application.Current.MainPage.DisplayAlert("Location Blocked", "You have blocked the location " + SelectedLocation.LocationDescription + ".", "OK");
                        // Runs only after the confirmation alert is dismissed, returning to the
                        // previous page.
                        await CoreMethods.PopPageModel(false, true);
                    }
                    else
                    {
                        // Indicate the error
                        await Application.Current.MainPage.DisplayAlert("Location Not Blocked", "Communication failed with servers.", "OK");
                    }
                }
                catch (ApiUnauthorizedException e)
                {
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
                    // Runs after the awaited alert, so the message is seen before logout.
                    CommonHelper.Instance.Logout();
                }
                catch (ApiException e)
                {
                    var attributes = new Dictionary<string, string>
                    {
                        {"User", CommonHelper.Instance.GetUserId().ToString()},
                    };
                    // Unlike the unauthorized case, a service error leaves the user on this page
                    // with the selection intact, so they can try again.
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

    }
}
