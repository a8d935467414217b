using System;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// The choices of the game search form (the Requests page binds to it); kept on the device
    /// only, and turned into a PostRequestFilter to search. PropertyChanged.Fody weaves the change
    /// events.
    /// </summary>
    public class RequestFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool NarrowByDate { get; set; }
        public DateTime GameDate { get; set; }
        public Location Location { get; set; }
        public int LocationIndex { get; set; }
        public OfficialRole Role { get; set; }
        public int RoleIndex { get; set; }
        public LevelOfPlay LevelOfPlay { get; set; }
        public int LoPIndex { get; set; }

        /// <summary>
        /// The "Unavailable" picker's index: 0 Hide, 1 Show.
        /// </summary>
        public int ShowUnavailable { get; set; }
    }
}
