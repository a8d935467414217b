using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A list with a heading, one group of a grouped ListView. PropertyChanged.Fody weaves the
    /// change event of Heading.
    /// </summary>
    public class HeaderList<T> : List<T>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Heading { get; set; }
    }
}
