using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A custom field an organization defines (CustomFieldHelper's CustomFieldType and
    /// PublicAccessType give the ids). PropertyChanged.Fody weaves the change events.
    /// </summary>
    public class CustomField : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string FieldName { get; set; }
        public int CustomFieldTypeId { get; set; }
        public int PublicAccessTypeId { get; set; }
        public bool IsRequired { get; set; }
        public string SideDescription { get; set; }

        /// <summary>
        /// The choices of a drop-down field.
        /// </summary>
        public List<CustomFieldListItem> CustomFieldListItems { get; set; }

        // What the user enters: the controls CustomFieldHelper builds bind to these, and it reads
        // them back to save. They are not part of the service's data.
        [JsonIgnore]
        public string TextFieldEntry { get; set; }
        [JsonIgnore]
        public bool SelectedCheckBoxValue { get; set; }
        [JsonIgnore]
        public CustomFieldListItem SelectedCustomFieldItem { get; set; }
        [JsonIgnore]
        public DateTime SelectedDateTime { get; set; }
        [JsonIgnore]
        public TimeSpan SelectedTime { get; set; }
    }
}
