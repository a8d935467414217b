using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// One choice of a drop-down custom field; ItemValueValue is both the text shown and the value stored.
    /// </summary>
    public class CustomFieldListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ItemValueValue { get; set; }
    }
}
