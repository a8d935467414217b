using System;
using System.ComponentModel;
using System.Linq;

namespace BelbeLio.Models
{
    /// <summary>
    /// One official's role on one game (or, in a game search, an open role the official may
    /// request). PropertyChanged.Fody weaves the change events; the display members below are
    /// computed from the data members, so they follow any change to them.
    /// </summary>
    public class Assignment : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        /// <summary>
        /// "Confirmed", "Pending" or "Requested" for the official's own assignments, "Available"
        /// or "Unavailable" in a game search. The pages set it to "Available" before opening a
        /// searched game or a report.
        /// </summary>
        public string AssignmentType { get; set; }
        public int AssignmentStatusId { get; set; }
        public string AssignmentStatusDescription { get; set; }

        public int OrganizationGameNumber { get; set; }
        public DateTime GameDateTime { get; set; }
        public DateTime GameEndDateTime { get; set; }
        public Location GameLocation { get; set; }
        public int LocationAssociatedOrganizationId { get; set; }
        public string HomeTeam { get; set; }
        public string AwayTeam { get; set; }
        public int LeagueId { get; set; }
        public string LeagueName { get; set; }
        public int DivisionId { get; set; }
        public string DivisionName { get; set; }
        public string LevelOfPlayDescription { get; set; }

        public int OfficialRoleId { get; set; }
        public string OfficialRoleDescription { get; set; }
        public int OfficialApprovedForId { get; set; }
        public int ApprovedForProfileItemId { get; set; }
        public string OfficialFullName { get; set; }
        public string OfficialEmail { get; set; }
        public string OfficialAlternateEmail { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public bool ShowOfficialsAssigned { get; set; }
        public bool ShowOfficialsContactInfo { get; set; }

        /// <summary>
        /// The submitted post game report's id; 0 while no report is submitted.
        /// </summary>
        public int PostGameReportId { get; set; }

        public bool GameReportSubmitted
        {
            get { return PostGameReportId > 0; }
        }

        public bool GameReportNotSubmitted
        {
            get { return !GameReportSubmitted; }
        }

        /// <summary>
        /// For example "Lions vs Tigers".
        /// </summary>
        public string GameDescription
        {
            get { return HomeTeam + " vs " + AwayTeam; }
        }

        /// <summary>
        /// Day, date and start time, for example "Sat 5/4/24 9:00 AM" (AM/PM follow the culture).
        /// </summary>
        public string GameTimeFormatted
        {
            get { return GameDateTime.ToString("ddd M/d/yy h:mm tt"); }
        }

        /// <summary>
        /// League and division, for example "Spring League - U12 Boys"; blank parts are left out.
        /// </summary>
        public string GameDataRow1
        {
            get { return JoinNonBlank(LeagueName, DivisionName); }
        }

        /// <summary>
        /// Role and place, for example "Referee - Central Park - Field 2"; blank parts are left out.
        /// </summary>
        public string GameDataRow2
        {
            get { return JoinNonBlank(OfficialRoleDescription, GameLocation?.LocationDescription); }
        }

        public string FormattedPhone1()
        {
            return FormatPhone(PhoneNumber1);
        }

        public string FormattedPhone2()
        {
            return FormatPhone(PhoneNumber2);
        }

        /// <summary>
        /// Ten digits (dashes, spaces and brackets ignored) show as "(555)123-4567", the way
        /// Official shows its phones; anything else is shown as it is.
        /// </summary>
        static string FormatPhone(string phone)
        {
            string digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length != 10)
            {
                return phone;
            }
            return "(" + digits.Substring(0, 3) + ")" + digits.Substring(3, 3) + "-" + digits.Substring(6);
        }

        static string JoinNonBlank(params string[] parts)
        {
            return string.Join(" - ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
        }
    }
}
