/*
 * Lets a person enter an officials registration code, looks up the matching organizations through
 * the API, and moves to self-registration for the chosen one. A single match is checked and opened
 * at once. Several matches set YesOrgs and fill SearchResults so the user can pick; a pick goes
 * through SelectedOrg to OrgSelected and then to OrganizationSelected. That check rejects the
 * organization unless its mode and registration settings allow it, then stores its ids in
 * Application.Current.Properties before pushing SelfRegistrationPageModel.
 */
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using Microsoft.AppCenter;
using Akavache;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.MaskedEdit;

namespace BelbeLio
{
    public class SelfRegistrationCodePageModel : FreshBasePageModel
    {
        private string _codeEntry;
        public string CodeEntry
        {
            get { return _codeEntry; }
            set {
                // The comparison is ordinal, so a change of case alone counts as a new value and
                // raises a notification.
                if (string.Equals(_codeEntry, value, StringComparison.Ordinal))
                {
                    return;
                }
                _codeEntry = value;
                RaisePropertyChanged();
            }
        }

        private List<Organization> _searchResults;
        public List<Organization> SearchResults
        {
            get { return _searchResults; }
            set
            {
                if (Equals(_searchResults, value))
                {
                    return;
                }

                _searchResults = value;
                RaisePropertyChanged();
            }
        }

        private bool _yesOrgs;
        /// <summary>
        /// YesOrgs becomes true only when a lookup returns more than one organization; it is
        /// cleared on each appearance and at the start of each lookup.
        /// </summary>
        public bool YesOrgs
        {
            get { return _yesOrgs; }
            set
            {
                if (_yesOrgs == value)
                {
                    return;
                }

                _yesOrgs = value;

                RaisePropertyChanged();
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }
                _isRefreshing = value;
                RaisePropertyChanged();
            }
        }

        public SelfRegistrationCodePageModel()
        {
        }
    
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            YesOrgs = false;
        }

        public Command RegisterButtonPressed => new Command(async () =>
        {
            try
            {
                // The old results and flag are cleared on the main thread before the lookup, so a
                // stale list is not shown while it runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsRefreshing = true;
                    SearchResults = new List<Organization>();
                    YesOrgs = false;
                });

                // The null-conditional Trim leaves code null when nothing was typed, and the check
                // below treats that the same as a blank entry.
                var code = CodeEntry?.Trim();
                var orgs = new List<Organization>();
                if (string.IsNullOrWhiteSpace(code) || code.Length == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Unable To Self Register", "Invalid Officials Registration access code.", "OK");
                }
                else
                {
                    // Branches on how many organizations the code matched: one skips the list,
                    // more than one shows it, and none gives the same alert as an empty entry.
                    orgs = await ApiHelper.Instance.GetOrganizationsByCode(code);

                    if (orgs.Count == 1)
                    {
                        await OrganizationSelected(orgs[0]);
                    }
                    else if (orgs.Count > 1)
                    {
                        YesOrgs = true;
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Unable To Self Register", "Invalid Officials Registration access code.", "OK");
                    }
                }

                // SearchResults receives the lookup result even for a single match, and stays
                // empty for an invalid entry.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SearchResults = orgs;
                    IsRefreshing = false;
                });
            }
            catch (ApiException ex)
            {
                // On failure only IsRefreshing is reset; the results cleared at the start stay
                // empty.
                Device.BeginInvokeOnMainThread(() => IsRefreshing = false);
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        });

        private Organization _selectedOrg;
        public Organization SelectedOrg
        {
            get { return _selectedOrg; }
            set
            {
                if (Equals(_selectedOrg, value))
                {
                    return;
                }
                _selectedOrg = value;
                RaisePropertyChanged();
                // Picking a list item runs the check straight from the setter; setting null only
                // clears the selection.
                if (value != null)
                {
                    OrgSelected.Execute(value);
                }
            }
        }

        public Command<Organization> OrgSelected => new Command<Organization>(async (org) =>
        {
            await OrganizationSelected(org);
        });

        public async Task OrganizationSelected(Organization org)
        {
            // The entry is trimmed here as well because this method is also reached from a list
            // pick, not only from the register command.
            var code = CodeEntry.Trim();
            var errors = new List<string>();
            // Mode "S" organizations need self-registration enabled, a stored code and a
            // case-insensitive match with the entry, so " abc " matches "ABC". Other modes pass
            // only with a non-zero AssociatedOrganizationId.
            if (org.OfficialsModuleMode != null && org.OfficialsModuleMode.Equals("S"))
            {
                if (!org.EnableOfficialSelfRegistration || org.OfficialSelfRegistrationCode == null)
                {
                    errors.Add("Officials registration is not available at this time.");
                }
                else if (code.ToLower() != org.OfficialSelfRegistrationCode.ToLower())
                {
                    errors.Add("Officials registration is not available at this time. You may have an old registration link.");
                }
            }
            else if (org.AssociatedOrganizationId == 0)
            {
                errors.Add("Officials registration is not available at this time. You may have an old registration link.");
            }
            // The heading is singular or plural by error count, and each error goes on its own
            // line; returning here keeps the user on this page.
            if (errors.Count > 0)
            {
                var builder = new StringBuilder();
                if (errors.Count == 1)
                {
                    builder.Append("The following field is either incomplete or invalid:\n");
                }
                else
                {
                    builder.Append("The following fields are either incomplete or invalid:\n");
                }

                foreach (String error in errors)
                {
                    builder.Append("\n" + error);
                }
                await Application.Current.MainPage.DisplayAlert("Unable To Self Register", builder.ToString(), "OK");
                return;
            }

            // These ids are kept in the application properties for the registration page to read;
            // AssociatedOrgId is written only when above 0, and an earlier value is removed.
            Application.Current.Properties["OrgId"] = org.OrganizationId;

            if (org.AssociatedOrganizationId > 0)
            {
                Application.Current.Properties["AssociatedOrgId"] = org.AssociatedOrganizationId;
            }
            else
            {
                Application.Current.Properties.Remove("AssociatedOrgId");
            }

            // The true value is passed to SelfRegistrationPageModel as its init data.
            await CoreMethods.PushPageModel<SelfRegistrationPageModel>(true);
        }
    }


}
