using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A location the official has blocked. PropertyChanged.Fody weaves the change events.
    /// </summary>
    public class OfficialLocationAvailability : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public string Field { get; set; }

        /// <summary>
        /// Same rule as Location.LocationDescription: "Central Park - Field 2", or the name alone
        /// when Field is blank.
        /// </summary>
        public string LocationDescription
        {
            get
            {
                if (Field != null && Field.Trim().Length > 0)
                {
                    return LocationName + " - " + Field;
                }

                return LocationName;
            }
        }
    }
}
