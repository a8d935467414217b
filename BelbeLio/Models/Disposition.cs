using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// How a game ended, picked on the post game report; Description is the text shown.
    /// </summary>
    public class Disposition : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Description { get; set; }
    }
}
