using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// A role an official can fill on a game. PropertyChanged.Fody weaves the change events.
    /// </summary>
    public class OfficialRole : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string RoleName { get; set; }

        /// <summary>
        /// The kind of team the role serves, for example "Home" or "Neutral"; may be empty.
        /// </summary>
        public string TeamTypeDescription { get; set; }
        public bool EnableScoring { get; set; }

        /// <summary>
        /// "Referee - Neutral", or only the role name when there is no team type (as in the
        /// "All Roles" row, which sets only RoleName).
        /// </summary>
        public string RoleNameTeamTypeDescription
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TeamTypeDescription))
                {
                    return RoleName;
                }
                return RoleName + " - " + TeamTypeDescription;
            }
        }
    }
}
