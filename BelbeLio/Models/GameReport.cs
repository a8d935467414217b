/*
 * Holds one post game report: attendance, comments, disposition and up to seven home and away
 * score pairs. ResultHome and ResultAway map a result number from 1 to 7 onto the matching
 * property, so callers can loop over results instead of naming each property. The read and write
 * overloads use the same switch, and any number outside 1 to 7 throws ArgumentOutOfRangeException.
 */
using System;
using System.ComponentModel;

namespace BelbeLio.Models
{
    /// <summary>
    /// An official's post game report. A match has up to 7 results, each a home and an away score;
    /// a division with one result per match uses only Result1Home and Result1Away.
    /// PropertyChanged.Fody weaves the change events.
    /// </summary>
    public class GameReport : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public int AssignmentId { get; set; }
        public int OfficialId { get; set; }
        public bool OfficialAttended { get; set; }
        public string NoAttendReason { get; set; }
        public string GameComments { get; set; }
        public bool Scored { get; set; }

        /// <summary>
        /// 2 and up (see CommonHelper.GetGameReportDispositions); 0 while none is chosen.
        /// </summary>
        public int DispositionId { get; set; }

        /// <summary>
        /// Each score is an int defaulting to 0, so a result that was never written reads back as
        /// 0, not as missing.
        /// </summary>
        public int Result1Home { get; set; }
        public int Result1Away { get; set; }
        public int Result2Home { get; set; }
        public int Result2Away { get; set; }
        public int Result3Home { get; set; }
        public int Result3Away { get; set; }
        public int Result4Home { get; set; }
        public int Result4Away { get; set; }
        public int Result5Home { get; set; }
        public int Result5Away { get; set; }
        public int Result6Home { get; set; }
        public int Result6Away { get; set; }
        public int Result7Home { get; set; }
        public int Result7Away { get; set; }

        /// <summary>
        /// The home score of result n, 1 to 7.
        /// </summary>
        public int ResultHome(int n)
        {
            // For example, ResultHome(3) returns Result3Home.
            switch (n)
            {
                case 1: return Result1Home;
                case 2: return Result2Home;
                case 3: return Result3Home;
                case 4: return Result4Home;
                case 5: return Result5Home;
                case 6: return Result6Home;
                case 7: return Result7Home;
                // n is the 1-based result number, so a loop counting from 0 must pass i + 1.
                // Passing 0 or 8 throws.
                default: throw new ArgumentOutOfRangeException(nameof(n));
            }
        }

        /// <summary>
        /// This write overload shares its name with the reader and differs only by the value
        /// argument. For example, ResultHome(2, 5) sets Result2Home to 5 and leaves Result2Away
        /// unchanged.
        /// </summary>
        public void ResultHome(int n, int value)
        {
            switch (n)
            {
                case 1: Result1Home = value; break;
                case 2: Result2Home = value; break;
                case 3: Result3Home = value; break;
                case 4: Result4Home = value; break;
                case 5: Result5Home = value; break;
                case 6: Result6Home = value; break;
                case 7: Result7Home = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(n));
            }
        }

        /// <summary>
        /// The away score of result n, 1 to 7.
        /// </summary>
        public int ResultAway(int n)
        {
            // This is the mirror of ResultHome for the away side. For example, ResultAway(1)
            // returns Result1Away.
            switch (n)
            {
                case 1: return Result1Away;
                case 2: return Result2Away;
                case 3: return Result3Away;
                case 4: return Result4Away;
                case 5: return Result5Away;
                case 6: return Result6Away;
                case 7: return Result7Away;
                default: throw new ArgumentOutOfRangeException(nameof(n));
            }
        }

        /// <summary>
        /// This writes the away score of result n. For example, ResultAway(7, 0) clears
        /// Result7Away, and any n outside 1 to 7 throws before anything is changed.
        /// </summary>
        public void ResultAway(int n, int value)
        {
            switch (n)
            {
                case 1: Result1Away = value; break;
                case 2: Result2Away = value; break;
                case 3: Result3Away = value; break;
                case 4: Result4Away = value; break;
                case 5: Result5Away = value; break;
                case 6: Result6Away = value; break;
                case 7: Result7Away = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(n));
            }
        }
    }
}
