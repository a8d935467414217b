using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// The notice the service gives when this app is no longer supported; shown only when IsEndOfLife is true.
    /// </summary>
    public class EndOfLifeNotice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEndOfLife { get; set; }
        public string Header { get; set; }
        public string Message { get; set; }
        public string Button { get; set; }
    }
}
