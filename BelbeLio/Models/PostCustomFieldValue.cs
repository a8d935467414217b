using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of a custom field value create or update.
    /// </summary>
    public class PostCustomFieldValue : INotifyPropertyChanged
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
