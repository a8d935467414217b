/*
 * Describes one availability window for an official and turns its time span, date span, weekdays
 * and comments into short display strings. The days shown depend on RecurringFlag: for a recurring
 * window they come from the RecurringDays list, otherwise from StartDate's weekday. Every
 * description is computed on each read from the current field values.
 */
using BelbeLio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeLio.Models
{
    public class OfficialAvailability : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public int OfficialId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string RecurringFlag { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Comments { get; set; }
        public string BlockedFlag { get; set; }

        public string TimeDescription
        {
            get
            {
                // Only the time of day is used. The "tt" designator comes from the current
                // culture, so a culture without AM/PM designators leaves it blank.
                return StartTime.ToString("h:mm tt") + " - " + EndTime.ToString("h:mm tt");
            }
        }

        public string DatesDescription
        {
            get
            {
                string returnString = string.Empty;

                // Comparing year, month and day ignores any time part, so a window that starts and
                // ends on the same calendar day shows one date.
                if (StartDate.Month == EndDate.Month &&
                    StartDate.Day == EndDate.Day &&
                    StartDate.Year == EndDate.Year)
                {
                    returnString = StartDate.ToString("M/d/yy");
                }
                else
                {
                    returnString = StartDate.ToString("M/d/yy") + " - " + EndDate.ToString("M/d/yy");
                }

                return returnString;
            }
        }

        /// <summary>
        /// Both branches of DaysDescription pass the helper an index in DayOfWeek numbering (Sunday
        /// is 0), so position i here stands for that weekday. The list must be non-null whenever
        /// RecurringFlag is "Y".
        /// </summary>
        public List<bool> RecurringDays;

        public string DaysDescription
        {
            get
            {
                string returnString = string.Empty;

                // Only an exact "Y" counts as recurring; null, lowercase or any other value falls
                // through to StartDate's weekday.
                if (RecurringFlag == "Y")
                {
                    int count = 0;

                    foreach (bool day in RecurringDays)
                    {
                        if (day)
                        {
                            returnString = returnString + CommonHelper.FormatDayofWeekTwoChars(count) + ", ";
                        }
                        count++;
                    }

                    // This removes the trailing ", " left by the loop. If no day is set, the
                    // result stays empty.
                    if (returnString.Length > 0)
                    {
                        returnString = returnString.Substring(0, returnString.Length - 2);
                    }
                }
                else
                {
                    returnString = CommonHelper.FormatDayofWeekTwoChars(Convert.ToInt32(StartDate.DayOfWeek));
                }

                return returnString;
            }
        }

        public bool HasComments
        {
            get
            {
                // Comments must be non-null here and in CommentsTrimmed, because Length is read
                // directly.
                return Comments.Length > 0;
            }
        }

        public string CommentsTrimmed
        {
            get
            {
                // A comment longer than 50 characters, for example 60, is cut to its first 25
                // characters plus " ...". A comment of 50 characters or fewer is returned whole.
                if (Comments.Length > 50)
                {
                    return Comments.Substring(0, 25) + " ...";
                }
                else
                {
                    return Comments;
                }
            }
        }
    }
}
