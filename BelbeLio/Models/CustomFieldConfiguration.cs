using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace BelbeLio.Models
{
    /// <summary>
    /// Which custom fields a page shows (category, organization and the key the values belong to)
    /// and where CustomFieldHelper builds them. Kept on the device only. PropertyChanged.Fody weaves
    /// the change events.
    /// </summary>
    public class CustomFieldConfiguration : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int CategoryId { get; set; }
        public int SubCategoryId { get; set; }
        public int OrganizationId { get; set; }
        public int UserId { get; set; }
        public int KeyId { get; set; }
        public int SubKeyId { get; set; }
        public bool Enabled { get; set; }
        public bool IsPublicPage { get; set; }
        public bool HideReadOnly { get; set; }
        public List<CustomFieldAndValue> DataSource { get; set; }
        public StackLayout StackLayout { get; set; }
    }
}
