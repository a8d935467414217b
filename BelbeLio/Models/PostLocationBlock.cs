using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of a new location block.
    /// </summary>
    public class PostLocationBlock : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int OfficialId { get; set; }
        public int LocationId { get; set; }
        public bool IsBlocked { get; set; }
    }
}
