using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Sent with each sign-in to record which app, platform and version the official used.
    /// </summary>
    public class ClientEnvironment : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string App { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
    }
}
