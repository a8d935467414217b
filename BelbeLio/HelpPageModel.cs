/*
 * Fills three bindable strings once in Init: the app version from the Version plugin, the API base
 * address from ApiHelper and the stored email if there is one. Three commands open fixed web
 * addresses outside the app.
 */
using System;
using FreshMvvm;
using BelbeLio.Helpers;
using Version.Plugin;
using Xamarin.Forms;

namespace BelbeLio
{
    /// <summary>
    /// Page model for Help: links to the knowledge base, system status and support, and the app
    /// version, the API address and the signed-in email.
    /// </summary>
    public class HelpPageModel : FreshBasePageModel
    {
        private string _version;
        public string Version
        {
            get => _version;
            set
            {
                // The comparison is ordinal, so only an exact repeat of the same string skips the
                // notification.
                if (string.Equals(_version, value, StringComparison.Ordinal))
                    return;

                _version = value;
                RaisePropertyChanged(nameof(Version));
            }
        }

        private string _api;
        public string API
        {
            get => _api;
            set
            {
                if (string.Equals(_api, value, StringComparison.Ordinal))
                    return;

                _api = value;
                RaisePropertyChanged(nameof(API));
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        public HelpPageModel()
        {
        }

        public override void Init(object initData)
        {
            Version = CrossVersion.Current.Version;
            // The ApiHelper constructor sets BaseAddress from LANVOLIN_API_URL or the default,
            // always ending with a slash; the ?. operator leaves API null if no address is set.
            API = ApiHelper.Instance.BaseAddress?.ToString();
            // Stored by the login page when the user signs in.
            if (Application.Current.Properties.ContainsKey("Email"))
            {
                // The as cast gives null instead of throwing when the stored value is not a
                // string; when the key is absent, Email keeps its earlier value.
                Email = Application.Current.Properties["Email"] as string;
            }
        }

        public Command KnowledgeBaseTapped
        {
            get
            {
                return new Command(() =>
                {
                    // Device.OpenUri passes the address to the platform, which opens it outside
                    // the app.
                    Device.OpenUri(new Uri("http://go.lanvolin.com/knowledgebase"));
                });
            }
        }

        public Command SystemStatusTapped
        {
            get
            {
                return new Command(() =>
                {
                    Device.OpenUri(new Uri("http://go.lanvolin.com/status"));
                });
            }
        }

        public Command ContactSupportTapped
        {
            get
            {
                return new Command(() =>
                {
                    Device.OpenUri(new Uri("http://go.lanvolin.com/support"));
                });
            }
        }
    }
}
