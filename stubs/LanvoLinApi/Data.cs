// Stand-in: the data of the stand-in for the officials REST API (the real service and its database
// can't be had). Everything is loaded from the JSON seed file at start and kept in memory; changes
// last for the life of the process.
//
// Assignment status ids (AssignmentStatusId):
//   1 = Pending   - assigned by the organization, awaiting the official's accept
//   2 = Requested - requested by the official
//   3 = Confirmed - accepted by the official, or a request the organization auto-confirms
//   4 = Rejected  - declined by the official
// Their descriptions (and so the AssignmentType the app reads) come from the seed's
// AssignmentStatuses.
// Custom field categories the app asks for: 6 = official profile (Edit Profile, Self Registration,
// KeyId = official id), 7 = post-game report (KeyId = report id).
// Dates: games and availability blocks are stored in the seed as day offsets from today
// (DayOffset, StartDayOffset, EndDayOffset) with times of day ("18:30"), so the sample stays
// current; they are turned into dates when the seed is loaded.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvoLinApi;

/// <summary>Kept on the server and read from the seed, never sent to the app.</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ServerOnlyAttribute : Attribute { }

public class User
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    /// <summary>1 = active; anything else (2 = pending until activated) is not active.</summary>
    public int StatusId { get; set; }
    public string? ICalUrl { get; set; }
    [ServerOnly] public string? Password { get; set; }
    [ServerOnly] public string? TimeZone { get; set; }
}

public class Organization
{
    public int OrganizationId { get; set; }
    public string? OrganizationName { get; set; }
    /// <summary>"S": one official per email, flags of the organization; "M": several profiles,
    /// flags of the associated organizations.</summary>
    public string? OfficialsModuleMode { get; set; }
    public bool ShowOfficialsAssigned { get; set; }
    public bool ShowOfficialsContactInfo { get; set; }
    public int MaxRequestsPerDay { get; set; }
    public bool AutoConfirmRequest { get; set; }
    public bool EnableOfficialSelfRegistration { get; set; }
    public string? OfficialSelfRegistrationCode { get; set; }
    public string? DefaultState { get; set; }
    public bool EnableOfficialAssignmentEmail { get; set; }
    public bool EnableOfficialReminderEmail { get; set; }
    /// <summary>Set only in answers that stand for an associated organization.</summary>
    public int AssociatedOrganizationId { get; set; }

    public Organization Copy() => (Organization)MemberwiseClone();
}

public class AssociatedOrganization
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public int MaxRequestsPerDay { get; set; }
    public bool AutoConfirmRequest { get; set; }
    [ServerOnly] public int OrganizationId { get; set; }
    [ServerOnly] public string? SelfRegistrationCode { get; set; }
    /// <summary>Copied to the assignments at its locations (mode "M").</summary>
    [ServerOnly] public bool ShowOfficialsAssigned { get; set; }
    [ServerOnly] public bool ShowOfficialsContactInfo { get; set; }
}

public class Approval
{
    public int Id { get; set; }
    public int OfficialRoleId { get; set; }
    public int ProfileItemId { get; set; }
}

public class Official
{
    public int Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PrimaryEmail { get; set; }
    public string? SecondaryEmail { get; set; }
    public int StatusId { get; set; }
    public string? Status { get; set; }
    public DateTime? Birthday { get; set; }
    public bool EnableAssignmentEmail { get; set; }
    public bool EnableReminderEmail { get; set; }
    public bool EnableAssignmentAltEmail { get; set; }
    public bool EnableReminderAltEmail { get; set; }
    public string? OrganizationOfficialId { get; set; }
    public int ProfileImageStorageItemId { get; set; }
    public string? PhoneAreaCode { get; set; }
    public string? PhoneNumber { get; set; }
    public int PhoneTypeId { get; set; }
    public string? PhoneExtension { get; set; }
    public bool Textable { get; set; }
    public string? SecondaryPhoneAreaCode { get; set; }
    public string? SecondaryPhoneNumber { get; set; }
    public int SecondaryPhoneTypeId { get; set; }
    public string? SecondaryPhoneExtension { get; set; }
    public bool SecondaryTextable { get; set; }
    public string? StreetAddress { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? ZipCode { get; set; }
    [ServerOnly] public int OrganizationId { get; set; }
    /// <summary>0 = not connected to a user yet (connected by api/users/me/connections).</summary>
    [ServerOnly] public int UserId { get; set; }
    [ServerOnly] public List<int> AssociatedOrganizationIds { get; set; } = new();
    /// <summary>The roles the official is approved for.</summary>
    [ServerOnly] public List<Approval> ApprovedFor { get; set; } = new();
}

public class OfficialStatus
{
    public int Id { get; set; }
    public string? Description { get; set; }
    public bool IsDefault { get; set; }
    [ServerOnly] public int OrganizationId { get; set; }
}

public class Location
{
    public int Id { get; set; }
    public string? LocationName { get; set; }
    public string? LocationShortName { get; set; }
    public string? StreetAddress { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? Field { get; set; }
    public string? MoreInfoUrl { get; set; }
    [ServerOnly] public int OrganizationId { get; set; }
    /// <summary>Mode "M": the associated organization whose games are played here.</summary>
    [ServerOnly] public int AssociatedOrganizationId { get; set; }
}

public class OfficialRole
{
    public int Id { get; set; }
    public string? RoleName { get; set; }
    public string? TeamTypeDescription { get; set; }
    public bool EnableScoring { get; set; }
    [ServerOnly] public int OrganizationId { get; set; }
}

public class LevelOfPlay
{
    public int Id { get; set; }
    public string? Description { get; set; }
}

public class Division
{
    public int OrganizationId { get; set; }
    public int LeagueId { get; set; }
    public string? LeagueName { get; set; }
    public int DivisionId { get; set; }
    public string? DivisionName { get; set; }
    public int ScoresPerMatch { get; set; }
}

public class Game
{
    public int OrganizationGameNumber { get; set; }
    public int OrganizationId { get; set; }
    public int LeagueId { get; set; }
    public int DivisionId { get; set; }
    public int LevelOfPlayId { get; set; }
    public int LocationId { get; set; }
    public string? HomeTeam { get; set; }
    public string? AwayTeam { get; set; }
    /// <summary>Days from today; Start and End are times of day ("18:30").</summary>
    public int DayOffset { get; set; }
    public string Start { get; set; } = "00:00";
    public string End { get; set; } = "00:00";
    /// <summary>The roles the game needs, one entry a place (a role twice = two places).</summary>
    public List<int> RoleIds { get; set; } = new();
    [JsonIgnore] public DateTime StartDateTime { get; set; }
    [JsonIgnore] public DateTime EndDateTime { get; set; }
}

public class AssignmentStatus
{
    public int Id { get; set; }
    public string? Description { get; set; }
}

public class AssignmentRow
{
    public int Id { get; set; }
    public int OfficialId { get; set; }
    public int OrganizationGameNumber { get; set; }
    public int OfficialRoleId { get; set; }
    public int AssignmentStatusId { get; set; }
    public int OfficialApprovedForId { get; set; }
    public int ApprovedForProfileItemId { get; set; }
    public bool IsAutoConfirm { get; set; }
    public DateTime? ConfirmedDateTime { get; set; }
}

/// <summary>An assignment as the app sees it: one of the official's own, an official on a game,
/// or an open place of a game search (Id 0 then).</summary>
public class Assignment
{
    public int Id { get; set; }
    public string? AssignmentType { get; set; }
    public int AssignmentStatusId { get; set; }
    public string? AssignmentStatusDescription { get; set; }
    public int OrganizationGameNumber { get; set; }
    public DateTime GameDateTime { get; set; }
    public DateTime GameEndDateTime { get; set; }
    public Location? GameLocation { get; set; }
    public int LocationAssociatedOrganizationId { get; set; }
    public string? HomeTeam { get; set; }
    public string? AwayTeam { get; set; }
    public int LeagueId { get; set; }
    public string? LeagueName { get; set; }
    public int DivisionId { get; set; }
    public string? DivisionName { get; set; }
    public string? LevelOfPlayDescription { get; set; }
    public int OfficialRoleId { get; set; }
    public string? OfficialRoleDescription { get; set; }
    public int OfficialApprovedForId { get; set; }
    public int ApprovedForProfileItemId { get; set; }
    public string? OfficialFullName { get; set; }
    public string? OfficialEmail { get; set; }
    public string? OfficialAlternateEmail { get; set; }
    public string? PhoneNumber1 { get; set; }
    public string? PhoneNumber2 { get; set; }
    public bool ShowOfficialsAssigned { get; set; }
    public bool ShowOfficialsContactInfo { get; set; }
    public int PostGameReportId { get; set; }
}

public class OfficialAvailability
{
    public int Id { get; set; }
    public int OfficialId { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public string? RecurringFlag { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string? Comments { get; set; }
    public string? BlockedFlag { get; set; }
    /// <summary>Seven flags, Sunday first.</summary>
    public List<bool> RecurringDays { get; set; } = new();
    [ServerOnly] public int StartDayOffset { get; set; }
    [ServerOnly] public int EndDayOffset { get; set; }
    [ServerOnly] public string? From { get; set; }
    [ServerOnly] public string? To { get; set; }
}

public class LocationBlock
{
    public int Id { get; set; }
    public int OfficialId { get; set; }
    public int LocationId { get; set; }
}

public class OfficialLocationAvailability
{
    public int Id { get; set; }
    public int LocationId { get; set; }
    public string? LocationName { get; set; }
    public string? Field { get; set; }
}

public class GameReport
{
    public int Id { get; set; }
    public int OfficialId { get; set; }
    public int AssignmentId { get; set; }
    public bool OfficialAttended { get; set; }
    public int DispositionId { get; set; }
    public bool Scored { get; set; }
    public string? GameComments { get; set; }
    public string? NoAttendReason { get; set; }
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
    [ServerOnly] public int OrganizationGameNumber { get; set; }
}

public class CustomFieldListItem
{
    public string? ItemValueValue { get; set; }
}

public class CustomField
{
    public int Id { get; set; }
    public string? FieldName { get; set; }
    /// <summary>1 list, 2 text, 3 multi-line, 4 check box, 5 date, 6 email, 7 file, 8 time.</summary>
    public int CustomFieldTypeId { get; set; }
    public bool IsRequired { get; set; }
    /// <summary>1 hidden, 2 read-only, 3 editable.</summary>
    public int PublicAccessTypeId { get; set; }
    public string? SideDescription { get; set; }
    public List<CustomFieldListItem> CustomFieldListItems { get; set; } = new();
    [ServerOnly] public int OrganizationId { get; set; }
    [ServerOnly] public int CategoryId { get; set; }
    [ServerOnly] public int SubCategoryId { get; set; }
}

public class CustomFieldValue
{
    public int Id { get; set; }
    public int CustomFieldId { get; set; }
    public int KeyId { get; set; }
    public int SubKeyId { get; set; }
    public string? ItemValue { get; set; }
    public string? FileName { get; set; }
    public int StorageItemId { get; set; }
}

public class CustomFieldAndValue
{
    public CustomField? CustomField { get; set; }
    public CustomFieldValue? CustomFieldValue { get; set; }
}

public class EndOfLifeNotice
{
    public bool IsEndOfLife { get; set; }
    public string? Header { get; set; }
    public string? Message { get; set; }
    public string? Button { get; set; }
}

public class Logon
{
    public int UserId { get; set; }
    public string? App { get; set; }
    public string? Platform { get; set; }
    public string? Version { get; set; }
    public DateTime When { get; set; }
}

/// <summary>Everything the stand-in knows: the seed's lists, then every change made to them.</summary>
public class Store
{
    public List<User> Users { get; set; } = new();
    public List<Organization> Organizations { get; set; } = new();
    public List<AssociatedOrganization> AssociatedOrganizations { get; set; } = new();
    public List<Official> Officials { get; set; } = new();
    public List<OfficialStatus> OfficialStatuses { get; set; } = new();
    public List<Location> Locations { get; set; } = new();
    public List<OfficialRole> Roles { get; set; } = new();
    public List<LevelOfPlay> LevelsOfPlay { get; set; } = new();
    public List<Division> Divisions { get; set; } = new();
    public List<Game> Games { get; set; } = new();
    public List<AssignmentStatus> AssignmentStatuses { get; set; } = new();
    public List<AssignmentRow> Assignments { get; set; } = new();
    public List<OfficialAvailability> AvailabilityBlocks { get; set; } = new();
    public List<LocationBlock> LocationBlocks { get; set; } = new();
    public List<GameReport> GameReports { get; set; } = new();
    public List<CustomField> CustomFields { get; set; } = new();
    public List<CustomFieldValue> CustomFieldValues { get; set; } = new();
    public EndOfLifeNotice EndOfLifeNotice { get; set; } = new();
    public List<Logon> Logons { get; set; } = new();
    /// <summary>Emails a password reset was asked for (the stand-in sends no mail).</summary>
    public List<string> PasswordResets { get; set; } = new();

    public static Store Load(string path)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip })
            ?? throw new InvalidDataException("empty seed " + path);
        // Plain local times (no offset in the JSON), as the app reads them.
        var today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
        foreach (var g in store.Games)
        {
            g.StartDateTime = today.AddDays(g.DayOffset) + TimeSpan.Parse(g.Start);
            g.EndDateTime = today.AddDays(g.DayOffset) + TimeSpan.Parse(g.End);
        }
        foreach (var b in store.AvailabilityBlocks)
        {
            b.StartDate = today.AddDays(b.StartDayOffset);
            b.EndDate = today.AddDays(b.EndDayOffset);
            b.StartTime = b.StartDate + TimeSpan.Parse(b.From ?? "00:00");
            b.EndTime = b.StartDate + TimeSpan.Parse(b.To ?? "00:00");
        }
        foreach (var o in store.Officials)
        {
            store.SetStatusText(o);
        }
        return store;
    }

    public static int NextId<T>(List<T> list, Func<T, int> id) => list.Count == 0 ? 1 : list.Max(id) + 1;

    public void SetStatusText(Official o) =>
        o.Status = OfficialStatuses.FirstOrDefault(s => s.Id == o.StatusId)?.Description;

    public User? FindUser(string email, string password) =>
        Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase) && u.Password == password);

    public Official? OfficialOf(User user, int officialId) =>
        Officials.FirstOrDefault(o => o.Id == officialId && o.UserId == user.Id);

    public Game? FindGame(int organizationId, int gameNumber) =>
        Games.FirstOrDefault(g => g.OrganizationId == organizationId && g.OrganizationGameNumber == gameNumber);

    public Location? LocationOf(Game g) => Locations.FirstOrDefault(l => l.Id == g.LocationId);

    public static bool Active(AssignmentRow a) => a.AssignmentStatusId is 1 or 2 or 3;

    /// <summary>Roles of the game that still have a place: places the game needs, less the
    /// pending, requested and confirmed assignments for that role.</summary>
    public List<int> OpenRoles(Game g)
    {
        var taken = Assignments.Where(a => a.OrganizationGameNumber == g.OrganizationGameNumber && Active(a))
            .GroupBy(a => a.OfficialRoleId).ToDictionary(x => x.Key, x => x.Count());
        return g.RoleIds.GroupBy(r => r).Where(r => r.Count() > taken.GetValueOrDefault(r.Key)).Select(r => r.Key).ToList();
    }

    /// <summary>Games of the official's organization the official could work: in the future, with
    /// a place open in a role the official is approved for, the official not already on it, and in
    /// mode "M" at a location of one of the official's associated organizations.</summary>
    public IEnumerable<(Game Game, int RoleId)> OpenPlaces(Official o)
    {
        var org = Organizations.FirstOrDefault(x => x.OrganizationId == o.OrganizationId);
        foreach (var g in Games.Where(g => g.OrganizationId == o.OrganizationId && g.StartDateTime > DateTime.Now).OrderBy(g => g.StartDateTime))
        {
            if (Assignments.Any(a => a.OfficialId == o.Id && a.OrganizationGameNumber == g.OrganizationGameNumber && Active(a)))
            {
                continue;
            }
            if (org?.OfficialsModuleMode == "M" && !o.AssociatedOrganizationIds.Contains(LocationOf(g)?.AssociatedOrganizationId ?? 0))
            {
                continue;
            }
            foreach (var r in OpenRoles(g).Where(r => o.ApprovedFor.Any(x => x.OfficialRoleId == r)))
            {
                yield return (g, r);
            }
        }
    }

    /// <summary>Why the official can't take the game, or null when nothing stands in the way:
    /// a location block, an availability block over the game's time, or another of the official's
    /// games at the same time.</summary>
    public string? Hindrance(Official o, Game g)
    {
        if (LocationBlocks.Any(b => b.OfficialId == o.Id && b.LocationId == g.LocationId))
        {
            return "Location blocked";
        }
        if (AvailabilityBlocks.Any(b => b.OfficialId == o.Id && Blocks(b, g)))
        {
            return "Availability blocked";
        }
        foreach (var a in Assignments.Where(a => a.OfficialId == o.Id && Active(a)))
        {
            var other = FindGame(g.OrganizationId, a.OrganizationGameNumber);
            if (other != null && other != g && other.StartDateTime < g.EndDateTime && g.StartDateTime < other.EndDateTime)
            {
                return "Conflicts with another assignment";
            }
        }
        return null;
    }

    public string? StatusText(int statusId) => AssignmentStatuses.FirstOrDefault(s => s.Id == statusId)?.Description;

    /// <summary>The app's view of a place on a game for an official: the official's assignment
    /// (a set) or an open place (a null; type and description then say whether it can be taken).</summary>
    public Assignment View(Game g, int roleId, Official o, AssignmentRow? a, string? type, string? description)
    {
        var loc = LocationOf(g);
        var org = Organizations.FirstOrDefault(x => x.OrganizationId == g.OrganizationId);
        var ao = AssociatedOrganizations.FirstOrDefault(x => x.Id == (loc?.AssociatedOrganizationId ?? 0));
        var div = Divisions.FirstOrDefault(d => d.OrganizationId == g.OrganizationId && d.LeagueId == g.LeagueId && d.DivisionId == g.DivisionId);
        var approval = o.ApprovedFor.FirstOrDefault(x => x.OfficialRoleId == roleId);
        return new Assignment
        {
            Id = a?.Id ?? 0,
            AssignmentType = type,
            AssignmentStatusId = a?.AssignmentStatusId ?? 0,
            AssignmentStatusDescription = description,
            OrganizationGameNumber = g.OrganizationGameNumber,
            GameDateTime = g.StartDateTime,
            GameEndDateTime = g.EndDateTime,
            GameLocation = loc,
            LocationAssociatedOrganizationId = loc?.AssociatedOrganizationId ?? 0,
            HomeTeam = g.HomeTeam,
            AwayTeam = g.AwayTeam,
            LeagueId = g.LeagueId,
            LeagueName = div?.LeagueName,
            DivisionId = g.DivisionId,
            DivisionName = div?.DivisionName,
            LevelOfPlayDescription = LevelsOfPlay.FirstOrDefault(l => l.Id == g.LevelOfPlayId)?.Description,
            OfficialRoleId = roleId,
            OfficialRoleDescription = Roles.FirstOrDefault(r => r.Id == roleId)?.RoleName,
            OfficialApprovedForId = a?.OfficialApprovedForId ?? approval?.Id ?? 0,
            ApprovedForProfileItemId = a?.ApprovedForProfileItemId ?? approval?.ProfileItemId ?? 0,
            OfficialFullName = (o.FirstName + " " + o.LastName).Trim(),
            OfficialEmail = o.PrimaryEmail,
            OfficialAlternateEmail = o.SecondaryEmail,
            PhoneNumber1 = Digits(o.PhoneAreaCode + o.PhoneNumber),
            PhoneNumber2 = Digits(o.SecondaryPhoneAreaCode + o.SecondaryPhoneNumber),
            // Mode "S": the organization's flags; mode "M": those of the location's associated organization.
            ShowOfficialsAssigned = org?.OfficialsModuleMode == "M" ? ao?.ShowOfficialsAssigned ?? false : org?.ShowOfficialsAssigned ?? false,
            ShowOfficialsContactInfo = org?.OfficialsModuleMode == "M" ? ao?.ShowOfficialsContactInfo ?? false : org?.ShowOfficialsContactInfo ?? false,
            PostGameReportId = a == null ? 0 : GameReports.FirstOrDefault(r => r.AssignmentId == a.Id)?.Id ?? 0,
        };
    }

    static string Digits(string s) => new string(s.Where(char.IsDigit).ToArray());

    static bool Blocks(OfficialAvailability b, Game g)
    {
        var day = g.StartDateTime.Date;
        if (day < b.StartDate.Date || day > b.EndDate.Date)
        {
            return false;
        }
        if (b.RecurringFlag == "Y" && (b.RecurringDays.Count < 7 || !b.RecurringDays[(int)day.DayOfWeek]))
        {
            return false;
        }
        var from = b.StartTime.TimeOfDay;
        // An end at or before the start runs to the end of the day.
        var to = b.EndTime.TimeOfDay <= from ? TimeSpan.FromDays(1) : b.EndTime.TimeOfDay;
        var gameTo = g.EndDateTime.Date > day ? TimeSpan.FromDays(1) : g.EndDateTime.TimeOfDay;
        return from < gameTo && g.StartDateTime.TimeOfDay < to;
    }
}
