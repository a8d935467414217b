/*
 * Holds a place's name and address parts and builds display strings from them, while sorting
 * orders locations by their short name alone.
 */
using System;
using System.Text;

[Serializable]
public class Location : IComparable
{
    public int Id { get; set; }
    public string LocationName { get; set; }
    public string LocationShortName { get; set; }
    public string StreetAddress { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Field { get; set; }
    public string MoreInfoUrl { get; set; }
    public string LocationDescription
    {
        get
        {
            // Field is appended only when it has non-whitespace text, so "Park" with Field "North"
            // reads "Park - North".
            if (Field != null && Field.Trim().Length > 0)
            {
                return LocationName + " - " + Field;
            }

            return LocationName;
        }
    }
    public string LocationShort
    {
        get
        {
            if (LocationShortName != null && LocationShortName.Trim().Length > 0)
            {
                return LocationName + " - " + LocationShortName;
            }

            return LocationName;
        }
    }
    public string CityStateZip
    {
        get
        {
            StringBuilder returnStr = new StringBuilder();
            returnStr.Append(City);
            // The comma follows City only when City has text, so a null City with State "TX" and
            // Zip "75001" yields "TX 75001".
            if (!string.IsNullOrWhiteSpace(City))
            {
                returnStr.Append(", ");
            }
            returnStr.Append(State);
            returnStr.Append(" ");
            returnStr.Append(Zip);
            return returnStr.ToString();
        }
    }

    public int CompareTo(object obj)
    {
        // A non-Location argument throws on the cast; string.Compare places null short names
        // before any text.
        Location y = (Location)obj;
        return string.Compare(LocationShortName, y.LocationShortName);
    }
}
