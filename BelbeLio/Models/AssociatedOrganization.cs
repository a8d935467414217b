using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// The organization that owns a game's location; its limits apply to requests in mode "M".
    /// A MaxRequestsPerDay of 0 means no daily limit.
    /// </summary>
    public class AssociatedOrganization : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Name { get; set; }
        public int MaxRequestsPerDay { get; set; }
        public bool AutoConfirmRequest { get; set; }
    }
}
