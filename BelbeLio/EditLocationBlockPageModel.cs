/*
 * Shows a read-only summary of one location block that is passed in when the page is opened, and
 * lets the user delete it. Init casts the navigation data to OfficialLocationAvailability and
 * turns it into label/value rows in LocationBlockItems. DeleteBlockButtonPressed asks for
 * confirmation, deletes the block by Id while IsBusy is set, and pops the page when the delete
 * succeeds. API exceptions are logged with the user id, and an unauthorized response also logs the
 * user out.
 */
using System;
using System.Collections.Generic;
using BelbeLio.Models;
using FreshMvvm;
using Xamarin.Forms;
using BelbeLio.Helpers;
using BelbeLio.Services;

namespace BelbeLio
{
    public class EditLocationBlockPageModel : FreshBasePageModel
    {
        /// <summary>
        /// The list is created here so that Init can append rows to it without a null check.
        /// </summary>
        public EditLocationBlockPageModel()
        {
            LocationBlockItems = new List<ListItem>();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public override void Init(object initData)
        {

            if (initData != null)
            {
                // Expects an OfficialLocationAvailability. A non-null object of another type makes
                // the cast throw, and null leaves Block and the rows empty.
                Block = (OfficialLocationAvailability)initData;
                // The Location row is always added, even when LocationName is null.
                LocationBlockItems.Add(new ListItem()
                {
                    Label = "Location",
                    Value = Block.LocationName
                });

                // A Field that is null, empty or only whitespace gets no row. Any other Field is
                // shown untrimmed.
                if (Block.Field != null && Block.Field.Trim().Length > 0)
                {
                    LocationBlockItems.Add(new ListItem()
                    {
                        Label = "Field",
                        Value = Block.Field
                    });
                }
                   
            } else
            {
                Block = null;
            }

        }

        private List<ListItem> _LocationBlockItems;

        /// <summary>
        /// The rows are a plain List, so PropertyChanged is raised only when the whole list is
        /// replaced, not when Init adds rows to it.
        /// </summary>
        public List<ListItem> LocationBlockItems
        {
            get
            {
                return _LocationBlockItems;
            }
            set
            {
                if (Equals(_LocationBlockItems, value))
                {
                    return;
                }
                _LocationBlockItems = value;
                RaisePropertyChanged(nameof(LocationBlockItems));
            }
        }

        private OfficialLocationAvailability _Block;

        public OfficialLocationAvailability Block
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

        private bool _IsBusy;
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

        public Command DeleteBlockButtonPressed
        {
            get
            {
                return new Command(async () =>
                {

                    try
                    {

                        // Nothing is sent unless the user picks "Delete", and IsBusy is set only
                        // after that choice.
                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Confirm Location Block Deletion", "Are you sure you want to delete the block for " + Block.LocationDescription + "?", "Delete", "Cancel"))
                        { 
                            IsBusy = true;

                            // A false result means the delete did not succeed, which is reported
                            // as being unable to reach the servers while the page stays open.
                            bool result = await ApiHelper.Instance.DeleteLocationBlock(Block.Id);
                            IsBusy = false;
                            if (result)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Block Deleted", "You deleted the block for " + Block.LocationDescription + ".", "OK");
                                // The page is popped only after the success alert has been
                                // dismissed.
                                await CoreMethods.PopPageModel(false, true);
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Block Not Deleted", "Unable to contact servers.", "OK");
                            }
                        }
                    }
                    catch (ApiUnauthorizedException apiUnauthorizedException)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(apiUnauthorizedException, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                        IsBusy = false;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                        // Logout runs only after the user dismisses the unauthorized alert.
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
    }
}
