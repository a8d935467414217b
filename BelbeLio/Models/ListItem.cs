using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A label and value row shown in the detail lists.
    /// </summary>
    public class ListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }
        public string Value { get; set; }
    }
}
