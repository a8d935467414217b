using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// Body of an availability block create or update. Only the time of day of StartTime and EndTime
    /// counts; RecurringFlag is "Y" or "N", RecurringDays holds 7 values, Sunday first.
    /// </summary>
    public class PostAvailabilityBlock : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int OfficialId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string RecurringFlag { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<bool> RecurringDays { get; set; }
        public string Comments { get; set; }
        public string BlockedFlag { get; set; }
    }
}
