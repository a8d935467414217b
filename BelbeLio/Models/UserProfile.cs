using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// The signed-in user's account. StatusId 1 is active; any other value cannot sign in.
    /// </summary>
    public class UserProfile : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int StatusId { get; set; }
        public string ICalUrl { get; set; }
    }
}
