/*
 * Lists the official's location blocks and opens the add and edit pages. Each time the page
 * appears it clears the remembered selection, fetches the blocks from the service, and sets the
 * list and the empty flag, with Ai true for the duration of the call. An unauthorized response is
 * logged with the user id, shown in an alert and followed by sign-out; any other service error is
 * logged and alerted, and the previous list stays. Picking a row sets SelectedBlock, which runs
 * BlockSelected to push the edit page with that block.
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
    /// Page model listing the official's location blocks (locations not available for
    /// assignment). Add opens a new block; tapping one opens it to view or delete.
    /// </summary>
    public class LocationBlocksPageModel : FreshBasePageModel
    {
        private List<OfficialLocationAvailability> _locationBlockItems;
        public List<OfficialLocationAvailability> LocationBlockItems
        {
            get => _locationBlockItems;
            set
            {
                // List equality here is by reference, so assigning the same list instance raises
                // nothing, while each fresh list from the service raises a change.
                if (Equals(_locationBlockItems, value))
                    return;

                _locationBlockItems = value;
                RaisePropertyChanged(nameof(LocationBlockItems));
            }
        }

        /// <summary>
        /// Set only after a successful load: true when the service returned zero blocks. After a
        /// failed load it keeps its previous value.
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
        /// Set true before the fetch and back to false after it, including after either handled
        /// failure.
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

        public LocationBlocksPageModel()
        {
        }

        /// <summary>
        /// Reloads on each appearance, so a block added or deleted shows on return.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Reset without a change notification, so the block opened last can be opened again.
            _selectedBlock = null;

            try
            {
                Ai = true;
                List<OfficialLocationAvailability> blocks = await ApiHelper.Instance.GetOfficialLocationBlocks();
                LocationBlockItems = blocks;
                NoBlocks = blocks.Count == 0;
            }
            catch (ApiUnauthorizedException u)
            {
                // The user id is read before Logout runs, because Logout resets UserId to 0.
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(u, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                // Logout is not awaited. It saves the reset properties and then replaces MainPage
                // with the login page.
                CommonHelper.Instance.Logout();
            }
            catch (ApiException ae)
            {
                var properties = new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } };
                Crashes.TrackError(ae, properties);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
            // This is reached after success or after either catch, so Ai never stays true after a
            // handled failure.
            Ai = false;
        }

        public Command AddLocationButtonPressed
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(async () =>
                {
                    await CoreMethods.PushPageModel<AddLocationBlockPageModel>(true);
                });
            }
        }

        private OfficialLocationAvailability _selectedBlock;
        public OfficialLocationAvailability SelectedBlock
        {
            get => _selectedBlock;
            set
            {
                // Choosing the block that is already selected is ignored here. That is why
                // ViewIsAppearing clears the backing field on return.
                if (Equals(_selectedBlock, value))
                    return;

                _selectedBlock = value;
                RaisePropertyChanged(nameof(SelectedBlock));
                // Clearing the selection to null does not navigate.
                if (value != null)
                {
                    BlockSelected.Execute(value);
                }
            }
        }

        /// <summary>
        /// The tapped block is passed as the edit page's data, pushed non-modal and animated.
        /// </summary>
        public Command<OfficialLocationAvailability> BlockSelected => new Command<OfficialLocationAvailability>(async (block) =>
            await CoreMethods.PushPageModel<EditLocationBlockPageModel>(block, false, true));
    }
}
