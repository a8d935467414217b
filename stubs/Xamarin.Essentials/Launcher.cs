// Stand-in for Xamarin.Essentials' Launcher on the device (the package's netstandard assembly only
// throws). Only the member the app calls: the address is printed instead of opened.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>"Opens" the address: throws for a blank or malformed one, else prints it.</summary>
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }
            StandInDevice.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
