using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A custom field with the value stored for one key. CustomFieldValue is null when nothing is stored yet.
    /// </summary>
    public class CustomFieldAndValue : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CustomField CustomField { get; set; }
        public CustomFieldValue CustomFieldValue { get; set; }
    }
}
