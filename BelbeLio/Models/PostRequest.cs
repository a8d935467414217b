using System;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of an official's request for a role on a game. AssignmentStatusId is 2 (requested), or 3
    /// (confirmed) when IsAutoConfirm is set.
    /// </summary>
    public class PostRequest : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int OfficialId { get; set; }
        public int OrganizationId { get; set; }
        public int OfficialApprovedForId { get; set; }
        public int ApprovedForProfileItemId { get; set; }
        public bool IsAdminAssign { get; set; }
        public bool HasGameChanged { get; set; }
        public int AssignmentStatusId { get; set; }
        public int OfficialRoleId { get; set; }
        public int OrganizationGameNumber { get; set; }
        public DateTime GameDateTime { get; set; }
        public DateTime GameEndDateTime { get; set; }
        public int GameLocationId { get; set; }
        public bool IsAutoConfirm { get; set; }
        public DateTime ConfirmedDateTime { get; set; }
    }
}
