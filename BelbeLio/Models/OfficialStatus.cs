using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A status an organization gives its officials; the IsDefault one is given on self-registration.
    /// </summary>
    public class OfficialStatus : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
    }
}
