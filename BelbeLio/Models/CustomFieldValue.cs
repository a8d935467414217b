using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A stored custom field value. Id 0 means the value is not stored yet.
    /// </summary>
    public class CustomFieldValue : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public int CustomFieldId { get; set; }
        public int KeyId { get; set; }
        public int SubKeyId { get; set; }
        public string ItemValue { get; set; }
        public string FileName { get; set; }
        public int StorageItemId { get; set; }
    }
}
