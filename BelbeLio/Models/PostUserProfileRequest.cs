/*
 * Holds the five string values a new account request carries: email, first and last name, password
 * and time zone, each a plain settable property.
 */
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of a new account request.
    /// </summary>
    public class PostUserProfileRequest : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string TimeZone { get; set; }
    }
}
