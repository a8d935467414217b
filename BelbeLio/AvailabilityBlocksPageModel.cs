/*
 * Loads the session official's availability blocks from ApiHelper each time the page appears and
 * exposes them, with an empty flag, for binding. The add command and a tap on a block each push
 * another page model, and coming back here runs the load again, so edits made there show up. A
 * failed load is logged to Crashes with the user id and shown in an alert, and a 401 also logs the
 * user out.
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
    /// <summary>
    /// Page model listing the official's availability blocks (times not available for
    /// assignment). Add opens a new block; tapping one opens it to edit or delete.
    /// </summary>
    public class AvailabilityBlocksPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Each load assigns a new list, and Equals on a List compares references, so every load
        /// raises the change notification.
        /// </summary>
        private List<OfficialAvailability> _availabilityBlockItems;
        public List<OfficialAvailability> AvailabilityBlockItems
        {
            get => _availabilityBlockItems;
            set
            {
                if (Equals(_availabilityBlockItems, value))
                    return;

                _availabilityBlockItems = value;
                RaisePropertyChanged(nameof(AvailabilityBlockItems));
            }
        }

        /// <summary>
        /// True only after a successful load returned zero blocks; a failed load leaves it at its
        /// previous value.
        /// </summary>
        private bool _noBlocks;
        public bool NoBlocks
        {
            get => _noBlocks;
            set
            {
                if (_noBlocks == value)
                    return;

                _noBlocks = value;
                RaisePropertyChanged(nameof(NoBlocks));
            }
        }

        /// <summary>
        /// True from the start of a load in ViewIsAppearing until that load has finished.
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

        public AvailabilityBlocksPageModel()
        {
        }

        /// <summary>
        /// Reloads on each appearance, so a block added, changed or deleted shows on return.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Reset without a change notification, so the block opened last can be opened again.
            _selectedBlock = null;

            try
            {
                Ai = true;
                List<OfficialAvailability> blocks = await ApiHelper.Instance.GetOfficialAvailabilityBlocks();
                AvailabilityBlockItems = blocks;
                NoBlocks = blocks.Count == 0;
            }
            catch (ApiUnauthorizedException u)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(u, properties);
                // The alert is awaited before Logout, so the user reads it before being signed
                // out.
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ae)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ae, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
            // Reached after a success and after either caught failure, so Ai goes back to false in
            // all of these cases.
            Ai = false;
        }

        public Command AddAvailabilityButtonPressed
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<AddAvailabilityBlockPageModel>(true);
                });
            }
        }

        private OfficialAvailability _selectedBlock;
        public OfficialAvailability SelectedBlock
        {
            get => _selectedBlock;
            set
            {
                // Tapping the block that is already selected stops here and does not navigate;
                // clearing the field in ViewIsAppearing is what lets the same block open again.
                if (Equals(_selectedBlock, value))
                    return;

                _selectedBlock = value;
                RaisePropertyChanged(nameof(SelectedBlock));
                if (value != null)
                {
                    BlockSelected.Execute(value);
                }
            }
        }

        /// <summary>
        /// Pushes the edit page with the tapped block as its init data, not modal (false) and
        /// animated (true).
        /// </summary>
        public Command<OfficialAvailability> BlockSelected => new Command<OfficialAvailability>(async (block) =>
            await CoreMethods.PushPageModel<EditAvailabilityBlockPageModel>(block, false, true));
    }
}
