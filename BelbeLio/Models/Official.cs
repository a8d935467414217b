/*
 * Holds one official's profile, contact and address data, plus read-only helpers that build
 * display strings from those fields on every call rather than caching them. The primary and
 * secondary phones use parallel field sets with matching formatting methods. Each phone's numeric
 * type id from 1 to 5 maps to a label both in its "FormattedComplete" method and in its PhoneType
 * property.
 */
using BelbeLio.Helpers;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Text;

namespace BelbeLio.Models
{
    public class Official : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimaryEmail { get; set; }
        public string SecondaryEmail { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// String concatenation treats a null part as empty, so a missing first name yields a
        /// leading space before the last name.
        /// </summary>
        public string FullName
        {
            get { return FirstName + " " + LastName; }
        }

        public bool EnableAssignmentEmail { get; set; }
        public bool EnableReminderEmail { get; set; }
        public bool EnableAssignmentAltEmail { get; set; }
        public bool EnableReminderAltEmail { get; set; }
        public string OrganizationOfficialId { get; set; }
        public int ProfileImageStorageItemId { get; set; }
        
        /// <summary>
        /// Newtonsoft skips this property when serializing and deserializing, so it must be filled
        /// in separately after JSON is loaded.
        /// </summary>
        [JsonIgnore]
        public string OrganizationName { get; set; }
        public string PhoneAreaCode { get; set; }
        public string PhoneNumber { get; set; }
        public int PhoneTypeId { get; set; }
        public string PhoneExtension { get; set; }
        /// <summary>
        /// Nothing is checked here, so a null area code still produces "()" in front of the number.
        /// </summary>
        public string PhoneFormatted()
        {
            return "(" + PhoneAreaCode + ")" + PhoneNumber;
        }
        public string PhoneUnformatted()
        {
            return PhoneAreaCode + PhoneNumber;
        }
        /// <summary>
        /// PhoneNumber must be non-null because Replace is called on it. Only hyphens are removed,
        /// so "555" and "123-4567" give "5551234567".
        /// </summary>
        public string PhoneUnformattedRaw()
        {
            string phoneS = PhoneNumber.Replace("-", "");
            return PhoneAreaCode + phoneS;
        }

        /// <summary>
        /// Builds the full display line: "(area)number", then an optional extension on a new line,
        /// then a type label. For example, area "555", number "123-4567", extension "12" and type 4
        /// give "(555)123-4567\n ext. 12 (Cell)".
        /// </summary>
        public string PhoneFormattedComplete()
        {
            var stringBuilder = new StringBuilder();

            // An empty or null area code yields an empty string, even when PhoneNumber is set.
            if (PhoneAreaCode != null && PhoneAreaCode != "")
            {
                stringBuilder.Append("(" + PhoneAreaCode + ")" + PhoneNumber);

                if (PhoneExtension != null && PhoneExtension != "")
                {
                    stringBuilder.Append("\n ext. ");
                    stringBuilder.Append(PhoneExtension);
                }

                // At most one of these branches matches. An id outside 1 to 5 adds no label. These
                // labels must stay in step with the PhoneType property below.
                if (PhoneTypeId == 1)
                {
                    stringBuilder.Append(" (Preferred)");
                }

                if (PhoneTypeId == 2)
                {
                    stringBuilder.Append(" (Home)");
                }

                if (PhoneTypeId == 3)
                {
                    stringBuilder.Append(" (Work)");
                }

                if (PhoneTypeId == 4)
                {
                    stringBuilder.Append(" (Cell)");
                }

                if (PhoneTypeId == 5)
                {
                    stringBuilder.Append(" (Other)");
                }
            }
            return stringBuilder.ToString();
        }

        public bool Textable { get; set; }

        /// <summary>
        /// Returns the bare label for PhoneTypeId, or an empty string for 0 or any id outside 1 to
        /// 5.
        /// </summary>
        public string PhoneType
        {
            get
            {
                if (PhoneTypeId == 1) { return "Preferred"; }
                if (PhoneTypeId == 2) { return "Home"; }
                if (PhoneTypeId == 3) { return "Work"; }
                if (PhoneTypeId == 4) { return "Cell"; }
                if (PhoneTypeId == 5) { return "Other"; }
                return "";
            }
        }

        public string SecondaryPhoneAreaCode { get; set; }
        public string SecondaryPhoneNumber { get; set; }
        public int SecondaryPhoneTypeId { get; set; }
        public string SecondaryPhoneExtension { get; set; }
        /// <summary>
        /// The secondary-phone members repeat the primary ones field for field, so a change to one
        /// set usually needs the same change in the other.
        /// </summary>
        public string SecondaryPhoneFormatted()
        {
            return "(" + SecondaryPhoneAreaCode + ")" + SecondaryPhoneNumber;
        }


        public string SecondaryPhoneUnformatted()
        {
            return SecondaryPhoneAreaCode + SecondaryPhoneNumber;
        }

        /// <summary>
        /// SecondaryPhoneNumber must be non-null, since Replace is called on it directly.
        /// </summary>
        public string SecondaryPhoneUnformattedRaw()
        {
            string phoneS = SecondaryPhoneNumber.Replace("-", "");
            return SecondaryPhoneAreaCode + phoneS;
        }

        /// <summary>
        /// Follows the same rules as PhoneFormattedComplete, applied to the secondary fields: no
        /// area code means an empty result.
        /// </summary>
        public string SecondaryPhoneFormattedComplete()
        {
            var stringBuilder = new StringBuilder();

            if (SecondaryPhoneAreaCode != null && SecondaryPhoneAreaCode != "")
            {
                stringBuilder.Append("(" + SecondaryPhoneAreaCode + ")" + SecondaryPhoneNumber);

                if (SecondaryPhoneExtension != null && SecondaryPhoneExtension != "")
                {
                    stringBuilder.Append("\n ext. ");
                    stringBuilder.Append(SecondaryPhoneExtension);
                }

                if (SecondaryPhoneTypeId == 1)
                {
                    stringBuilder.Append(" (Preferred)");
                }

                if (SecondaryPhoneTypeId == 2)
                {
                    stringBuilder.Append(" (Home)");
                }

                if (SecondaryPhoneTypeId == 3)
                {
                    stringBuilder.Append(" (Work)");
                }

                if (SecondaryPhoneTypeId == 4)
                {
                    stringBuilder.Append(" (Cell)");
                }

                if (SecondaryPhoneTypeId == 5)
                {
                    stringBuilder.Append(" (Other)");
                }
            }
            return stringBuilder.ToString();
        }

        public bool SecondaryTextable { get; set; }

        public string SecondaryPhoneType
        {
            get
            {
                if (SecondaryPhoneTypeId == 1) { return "Preferred"; }
                if (SecondaryPhoneTypeId == 2) { return "Home"; }
                if (SecondaryPhoneTypeId == 3) { return "Work"; }
                if (SecondaryPhoneTypeId == 4) { return "Cell"; }
                if (SecondaryPhoneTypeId == 5) { return "Other"; }
                return "";
            }
        }

        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }

        /// <summary>
        /// City "Austin", State "TX" and ZipCode "78701" give "Austin, TX 78701". A blank city
        /// gives "TX 78701", because StringBuilder.Append ignores a null string.
        /// </summary>
        public string CityStateZip
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(City);
                // The comma is added only after a non-blank city, so no dangling separator appears
                // when the city is missing.
                if (!string.IsNullOrWhiteSpace(City))
                {
                    sb.Append(", ");
                }

                sb.Append(State);
                // The space is always appended, so a missing zip code leaves a trailing space.
                sb.Append(" ");
                sb.Append(ZipCode);
                return sb.ToString();
            }
        }

        /// <summary>
        /// These indexes are stored as they are set; nothing in this class derives them from State,
        /// the phone type ids or Birthday, so whatever sets them must keep them consistent.
        /// </summary>
        public int SelectedStateIndex { get; set; }
        public int SelectedPrimaryPhoneTypeIndex { get; set; }
        public int SelectedSecondaryPhoneTypeIndex { get; set; }

        public int SelectedYearIndex { get; set; }
        public int SelectedMonthIndex { get; set; }
        public int SelectedDayIndex { get; set; }
    }
}
