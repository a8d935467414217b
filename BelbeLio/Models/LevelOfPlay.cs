using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A level of play a game search can be narrowed to. PropertyChanged.Fody weaves the change
    /// events.
    /// </summary>
    public class LevelOfPlay : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public LevelOfPlay()
        {
        }

        public LevelOfPlay(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public int Id { get; set; }
        public string Description { get; set; }
    }
}
