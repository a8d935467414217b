using System;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of a game search. An id of 0 means all; GameDate is used only when NarrowByDate is true.
    /// </summary>
    public class PostRequestFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int OrganizationId { get; set; }
        public int OfficialId { get; set; }
        public bool NarrowByDate { get; set; }
        public DateTime GameDate { get; set; }
        public int OfficialRoleId { get; set; }
        public int LevelOfPlayId { get; set; }
        public int LocationId { get; set; }
    }
}
