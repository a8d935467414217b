using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// An organization the official works for. OfficialsModuleMode is "S" (the organization's own
    /// flags and limits apply) or "M" (each game's location-owning organization decides).
    /// PropertyChanged.Fody weaves the change events.
    /// </summary>
    public class Organization : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string OfficialsModuleMode { get; set; }

        /// <summary>
        /// Set only in a registration code search, when the code was an associated organization's.
        /// </summary>
        public int AssociatedOrganizationId { get; set; }
        public string DefaultState { get; set; }
        public bool EnableOfficialSelfRegistration { get; set; }
        public string OfficialSelfRegistrationCode { get; set; }
        public bool EnableOfficialAssignmentEmail { get; set; }
        public bool EnableOfficialReminderEmail { get; set; }
        public bool ShowOfficialsAssigned { get; set; }
        public bool ShowOfficialsContactInfo { get; set; }

        /// <summary>
        /// 0 means no daily limit.
        /// </summary>
        public int MaxRequestsPerDay { get; set; }
        public bool AutoConfirmRequest { get; set; }
    }
}
