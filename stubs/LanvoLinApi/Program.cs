// Stand-in: a small replacement for the officials REST API that the app's ApiHelper calls (the
// real service can't be had). It serves exactly the routes ApiHelper calls, checks
// the Basic credentials ApiHelper sends, and computes each answer from the data loaded from the seed
// file (Data.cs describes it; every change is kept in memory for the life of the process).
// Start: dotnet run --project stubs/LanvoLinApi -- --urls http://127.0.0.1:5080 [--seed path/to/seed.json]
using System.Text;
using System.Text.Json.Serialization.Metadata;
using LanvoLinApi;

// Serves the app's api routes from a Store loaded once at startup, writing JSON with property
// names as declared and dropping every property marked ServerOnly. Every api route passes one
// shared semaphore, so handlers touch the shared lists one at a time. Auth decodes a Basic header,
// splits it at the first colon, checks the pair with FindUser and puts the user in
// HttpContext.Items, else answers 401. Routes under officials/{officialId} also need OfficialOf to
// find that official for the user, else 404. Handlers read both back through Me and Off.
var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    // PascalCase names as the app's models have them; the server-only members stay out.
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
    o.SerializerOptions.TypeInfoResolver = new DefaultJsonTypeInfoResolver
    {
        Modifiers =
        {
            ti =>
            {
                foreach (var p in ti.Properties.Where(p => p.AttributeProvider?.IsDefined(typeof(ServerOnlyAttribute), false) == true).ToList())
                {
                    ti.Properties.Remove(p);
                }
            }
        }
    };
});
var store = Store.Load(builder.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
var app = builder.Build();

// One request at a time: the handlers share the in-memory lists.
var gate = new SemaphoreSlim(1);
var api = app.MapGroup("api").AddEndpointFilter(async (ctx, next) =>
{
    await gate.WaitAsync();
    try { return await next(ctx); }
    finally { gate.Release(); }
});

// Basic credentials of a known user, else 401. activeOnly: the user must be active (StatusId 1).
EndpointFilterDelegate Auth(bool activeOnly, EndpointFilterDelegate next) => async ctx =>
{
    User? user = null;
    var header = ctx.HttpContext.Request.Headers.Authorization.ToString();
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
            var colon = pair.IndexOf(':');
            if (colon >= 0)
            {
                user = store.FindUser(pair[..colon], pair[(colon + 1)..]);
            }
        }
        catch (FormatException) { }
    }
    if (user == null || (activeOnly && user.StatusId != 1))
    {
        return Results.Unauthorized();
    }
    ctx.HttpContext.Items["user"] = user;
    return await next(ctx);
};
var signedIn = api.MapGroup("").AddEndpointFilterFactory((_, next) => Auth(true, next));
static User Me(HttpContext c) => (User)c.Items["user"]!;

// Routes under api/officials/{officialId}: the official must be one of the signed-in user's, else 404.
var off = signedIn.MapGroup("officials/{officialId:int}").AddEndpointFilter(async (ctx, next) =>
{
    var o = store.OfficialOf(Me(ctx.HttpContext), Convert.ToInt32(ctx.HttpContext.GetRouteValue("officialId")));
    if (o == null)
    {
        return Results.NotFound();
    }
    ctx.HttpContext.Items["official"] = o;
    return await next(ctx);
});
static Official Off(HttpContext c) => (Official)c.Items["official"]!;

// ---- Users ----

api.MapGet("users/me", (HttpContext c) => Results.Ok(Me(c)))
    .AddEndpointFilterFactory((_, next) => Auth(false, next));

api.MapPost("users", (PostUserProfileRequest r) =>
{
    if (string.IsNullOrWhiteSpace(r.Email) || string.IsNullOrWhiteSpace(r.Password))
    {
        return Results.BadRequest();
    }
    if (store.Users.Any(u => string.Equals(u.Email, r.Email.Trim(), StringComparison.OrdinalIgnoreCase)))
    {
        return Results.Conflict();
    }
    // A new account is pending (2) until it is activated.
    var user = new User
    {
        Id = Store.NextId(store.Users, u => u.Id), Email = r.Email.Trim(), FirstName = r.FirstName, LastName = r.LastName,
        Password = r.Password, TimeZone = r.TimeZone, StatusId = 2
    };
    store.Users.Add(user);
    return Results.Ok(user.Id);
});

api.MapPost("users/forgot-password", (EmailRequest r) =>
{
    if (!store.Users.Any(u => string.Equals(u.Email, r.Email?.Trim(), StringComparison.OrdinalIgnoreCase)))
    {
        return Results.NotFound();
    }
    store.PasswordResets.Add(r.Email!.Trim());
    return Results.NoContent();
});

signedIn.MapPost("users/me/logons", (HttpContext c, ClientEnvironment e) =>
{
    store.Logons.Add(new Logon { UserId = Me(c).Id, App = e.App, Platform = e.Platform, Version = e.Version, When = DateTime.Now });
    return Results.NoContent();
});

signedIn.MapPost("users/me/connections", (HttpContext c, EmailRequest r) =>
{
    foreach (var o in store.Officials.Where(o => o.UserId == 0 && string.Equals(o.PrimaryEmail, r.Email?.Trim(), StringComparison.OrdinalIgnoreCase)))
    {
        o.UserId = Me(c).Id;
    }
    return Results.NoContent();
});

signedIn.MapGet("users/me/organizations", (HttpContext c) =>
{
    var ids = store.Officials.Where(o => o.UserId == Me(c).Id).Select(o => o.OrganizationId).ToHashSet();
    return store.Organizations.Where(g => ids.Contains(g.OrganizationId)).ToList();
});

// ---- Organizations ----

signedIn.MapGet("organizations", (string? selfRegistrationCode) =>
{
    var code = selfRegistrationCode?.Trim() ?? "";
    var found = store.Organizations
        .Where(g => code.Length > 0 && string.Equals(g.OfficialSelfRegistrationCode, code, StringComparison.OrdinalIgnoreCase))
        .Select(g => g.Copy()).ToList();
    foreach (var ao in store.AssociatedOrganizations.Where(a => code.Length > 0 && string.Equals(a.SelfRegistrationCode, code, StringComparison.OrdinalIgnoreCase)))
    {
        var org = store.Organizations.FirstOrDefault(g => g.OrganizationId == ao.OrganizationId)?.Copy();
        if (org != null)
        {
            org.AssociatedOrganizationId = ao.Id;
            org.OrganizationName = org.OrganizationName + " - " + ao.Name;
            found.Add(org);
        }
    }
    return found;
});

signedIn.MapGet("organizations/{orgId:int}", (int orgId) =>
    store.Organizations.FirstOrDefault(g => g.OrganizationId == orgId) is { } org ? Results.Ok(org) : Results.NotFound());

signedIn.MapGet("organizations/{orgId:int}/officials", (HttpContext c, int orgId) =>
    store.Officials.Where(o => o.OrganizationId == orgId && o.UserId == Me(c).Id).ToList());

signedIn.MapPost("organizations/{orgId:int}/officials", (HttpContext c, int orgId, Official body) =>
{
    var org = store.Organizations.FirstOrDefault(g => g.OrganizationId == orgId);
    if (org == null)
    {
        return Results.NotFound();
    }
    // Mode "S" keeps one official per user in the organization.
    if (org.OfficialsModuleMode == "S" && store.Officials.Any(o => o.OrganizationId == orgId && o.UserId == Me(c).Id))
    {
        return Results.Conflict();
    }
    body.Id = Store.NextId(store.Officials, o => o.Id);
    body.OrganizationId = orgId;
    body.UserId = Me(c).Id;
    if (body.StatusId == 0)
    {
        body.StatusId = store.OfficialStatuses.FirstOrDefault(s => s.OrganizationId == orgId && s.IsDefault)?.Id ?? 0;
    }
    body.Birthday = PlainOrNull(body.Birthday);
    store.SetStatusText(body);
    store.Officials.Add(body);
    return Results.Ok(body.Id);
});

signedIn.MapGet("organizations/{orgId:int}/official-statuses", (int orgId) =>
    store.OfficialStatuses.Where(s => s.OrganizationId == orgId).ToList());

signedIn.MapGet("organizations/{orgId:int}/locations", (int orgId) =>
    store.Locations.Where(l => l.OrganizationId == orgId).OrderBy(l => l.LocationName).ThenBy(l => l.Field).ToList());

signedIn.MapGet("organizations/{orgId:int}/roles/{roleId:int}", (int orgId, int roleId) =>
    store.Roles.FirstOrDefault(r => r.OrganizationId == orgId && r.Id == roleId) is { } role ? Results.Ok(role) : Results.NotFound());

signedIn.MapGet("organizations/{orgId:int}/leagues/{leagueId:int}/divisions/{divisionId:int}/scores-per-match", (int orgId, int leagueId, int divisionId) =>
    store.Divisions.FirstOrDefault(d => d.OrganizationId == orgId && d.LeagueId == leagueId && d.DivisionId == divisionId) is { } d
        ? Results.Ok(d.ScoresPerMatch) : Results.NotFound());

// The officials on a game: its pending and confirmed assignments.
signedIn.MapGet("organizations/{orgId:int}/games/{gameNumber:int}/assignments", (int orgId, int gameNumber) =>
{
    var g = store.FindGame(orgId, gameNumber);
    if (g == null)
    {
        return Results.NotFound();
    }
    var rows = store.Assignments.Where(a => a.OrganizationGameNumber == gameNumber && a.AssignmentStatusId is 1 or 3)
        .Select(a => (a, o: store.Officials.FirstOrDefault(o => o.Id == a.OfficialId)))
        .Where(x => x.o != null)
        .Select(x => store.View(g, x.a.OfficialRoleId, x.o!, x.a, store.StatusText(x.a.AssignmentStatusId), store.StatusText(x.a.AssignmentStatusId)))
        .ToList();
    return Results.Ok(rows);
});

// Whether the game still has a place this official may take.
signedIn.MapGet("organizations/{orgId:int}/games/{gameNumber:int}/openings", (HttpContext c, int orgId, int gameNumber, int officialId) =>
{
    var o = store.OfficialOf(Me(c), officialId);
    var g = store.FindGame(orgId, gameNumber);
    if (o == null || g == null)
    {
        return Results.NotFound();
    }
    return Results.Ok(store.OpenPlaces(o).Any(p => p.Game == g) && store.Hindrance(o, g) == null);
});

// The fields of a category, in a stable order, each with the value stored for keyId/subKeyId.
signedIn.MapGet("organizations/{orgId:int}/custom-fields", (int orgId, int categoryId, int? subCategoryId, int? keyId, int? subKeyId) =>
    store.CustomFields.Where(f => f.OrganizationId == orgId && f.CategoryId == categoryId && f.SubCategoryId == (subCategoryId ?? 0))
        .Select(f => new CustomFieldAndValue
        {
            CustomField = f,
            CustomFieldValue = (keyId ?? 0) == 0 ? null : store.CustomFieldValues.FirstOrDefault(v =>
                v.CustomFieldId == f.Id && v.KeyId == keyId && v.SubKeyId == (subKeyId ?? 0))
        }).ToList());

signedIn.MapPost("custom-field-values", (CustomFieldValue body) =>
{
    if (body.KeyId <= 0 || !store.CustomFields.Any(f => f.Id == body.CustomFieldId))
    {
        return Results.BadRequest();
    }
    // One value a field and key: a second create replaces the first.
    var v = store.CustomFieldValues.FirstOrDefault(x => x.CustomFieldId == body.CustomFieldId && x.KeyId == body.KeyId && x.SubKeyId == body.SubKeyId);
    if (v == null)
    {
        body.Id = Store.NextId(store.CustomFieldValues, x => x.Id);
        store.CustomFieldValues.Add(body);
        return Results.Ok(body.Id);
    }
    v.ItemValue = body.ItemValue;
    v.FileName = body.FileName;
    v.StorageItemId = body.StorageItemId;
    return Results.Ok(v.Id);
});

signedIn.MapPut("custom-field-values/{id:int}", (int id, CustomFieldValue body) =>
{
    var v = store.CustomFieldValues.FirstOrDefault(x => x.Id == id);
    if (v == null)
    {
        return Results.NotFound();
    }
    v.ItemValue = body.ItemValue;
    v.FileName = body.FileName;
    v.StorageItemId = body.StorageItemId;
    return Results.NoContent();
});

// ---- The official ----

off.MapGet("", (HttpContext c) => Off(c));

off.MapPut("", (HttpContext c, Official body) =>
{
    var o = Off(c);
    // Everything the profile page edits; the id, status and links stay the server's.
    o.FirstName = body.FirstName;
    o.LastName = body.LastName;
    o.PrimaryEmail = body.PrimaryEmail;
    o.SecondaryEmail = body.SecondaryEmail;
    o.Birthday = PlainOrNull(body.Birthday);
    o.EnableAssignmentEmail = body.EnableAssignmentEmail;
    o.EnableReminderEmail = body.EnableReminderEmail;
    o.EnableAssignmentAltEmail = body.EnableAssignmentAltEmail;
    o.EnableReminderAltEmail = body.EnableReminderAltEmail;
    o.PhoneAreaCode = body.PhoneAreaCode;
    o.PhoneNumber = body.PhoneNumber;
    o.PhoneTypeId = body.PhoneTypeId;
    o.PhoneExtension = body.PhoneExtension;
    o.Textable = body.Textable;
    o.SecondaryPhoneAreaCode = body.SecondaryPhoneAreaCode;
    o.SecondaryPhoneNumber = body.SecondaryPhoneNumber;
    o.SecondaryPhoneTypeId = body.SecondaryPhoneTypeId;
    o.SecondaryPhoneExtension = body.SecondaryPhoneExtension;
    o.SecondaryTextable = body.SecondaryTextable;
    o.StreetAddress = body.StreetAddress;
    o.City = body.City;
    o.State = body.State;
    o.ZipCode = body.ZipCode;
    return Results.NoContent();
});

// The official's associated organizations, each as its organization with the associated one's id and name.
off.MapGet("associated-organizations", (HttpContext c) =>
    Off(c).AssociatedOrganizationIds
        .Select(id => store.AssociatedOrganizations.FirstOrDefault(a => a.Id == id))
        .Where(a => a != null)
        .Select(a =>
        {
            var org = store.Organizations.First(g => g.OrganizationId == a!.OrganizationId).Copy();
            org.AssociatedOrganizationId = a!.Id;
            org.OrganizationName = a.Name;
            return org;
        }).ToList());

off.MapGet("associated-organizations/{laoId:int}", (HttpContext c, int laoId) =>
    Off(c).AssociatedOrganizationIds.Contains(laoId) && store.AssociatedOrganizations.FirstOrDefault(a => a.Id == laoId) is { } ao
        ? Results.Ok(ao) : Results.NotFound());

off.MapPost("associated-organizations/{aoId:int}", (HttpContext c, int aoId) =>
{
    var o = Off(c);
    if (!store.AssociatedOrganizations.Any(a => a.Id == aoId && a.OrganizationId == o.OrganizationId))
    {
        return Results.NotFound();
    }
    if (!o.AssociatedOrganizationIds.Contains(aoId))
    {
        o.AssociatedOrganizationIds.Add(aoId);
    }
    return Results.NoContent();
});

// ---- Availability and location blocks ----

off.MapGet("availability-blocks", (HttpContext c) =>
    store.AvailabilityBlocks.Where(b => b.OfficialId == Off(c).Id).OrderBy(b => b.StartDate).ToList());

off.MapPost("availability-blocks", (HttpContext c, OfficialAvailability body) =>
{
    if (body.EndDate.Date < body.StartDate.Date)
    {
        return Results.BadRequest();
    }
    var b = new OfficialAvailability { Id = Store.NextId(store.AvailabilityBlocks, x => x.Id), OfficialId = Off(c).Id };
    CopyBlock(body, b);
    store.AvailabilityBlocks.Add(b);
    return Results.Ok(b.Id);
});

off.MapPut("availability-blocks/{blockId:int}", (HttpContext c, int blockId, OfficialAvailability body) =>
{
    var b = store.AvailabilityBlocks.FirstOrDefault(x => x.Id == blockId && x.OfficialId == Off(c).Id);
    if (b == null)
    {
        return Results.NotFound();
    }
    if (body.EndDate.Date < body.StartDate.Date)
    {
        return Results.BadRequest();
    }
    CopyBlock(body, b);
    return Results.NoContent();
});

off.MapDelete("availability-blocks/{blockId:int}", (HttpContext c, int blockId) =>
    store.AvailabilityBlocks.RemoveAll(x => x.Id == blockId && x.OfficialId == Off(c).Id) > 0 ? Results.NoContent() : Results.NotFound());

off.MapGet("location-blocks", (HttpContext c) =>
    store.LocationBlocks.Where(b => b.OfficialId == Off(c).Id)
        .Select(b => (b, l: store.Locations.FirstOrDefault(l => l.Id == b.LocationId)))
        .Select(x => new OfficialLocationAvailability { Id = x.b.Id, LocationId = x.b.LocationId, LocationName = x.l?.LocationName, Field = x.l?.Field })
        .OrderBy(x => x.LocationName).ToList());

off.MapPost("location-blocks", (HttpContext c, PostLocationBlock body) =>
{
    var o = Off(c);
    if (!store.Locations.Any(l => l.Id == body.LocationId && l.OrganizationId == o.OrganizationId))
    {
        return Results.NotFound();
    }
    if (store.LocationBlocks.Any(b => b.OfficialId == o.Id && b.LocationId == body.LocationId))
    {
        return Results.Conflict();
    }
    var block = new LocationBlock { Id = Store.NextId(store.LocationBlocks, b => b.Id), OfficialId = o.Id, LocationId = body.LocationId };
    store.LocationBlocks.Add(block);
    return Results.Ok(block.Id);
});

off.MapDelete("location-blocks/{blockId:int}", (HttpContext c, int blockId) =>
    store.LocationBlocks.RemoveAll(x => x.Id == blockId && x.OfficialId == Off(c).Id) > 0 ? Results.NoContent() : Results.NotFound());

// ---- Assignments ----

off.MapGet("assignments", (HttpContext c) =>
{
    var o = Off(c);
    return store.Assignments.Where(a => a.OfficialId == o.Id)
        .Select(a => (a, g: store.FindGame(o.OrganizationId, a.OrganizationGameNumber)))
        .Where(x => x.g != null)
        .OrderBy(x => x.g!.StartDateTime)
        .Select(x => store.View(x.g!, x.a.OfficialRoleId, o, x.a, store.StatusText(x.a.AssignmentStatusId), store.StatusText(x.a.AssignmentStatusId)))
        .ToList();
});

// A request (status 2) or an auto-confirmed request (3) for an open place; 409 when the place is gone.
off.MapPost("assignments", (HttpContext c, PostRequest r) =>
{
    var o = Off(c);
    if (r.AssignmentStatusId is not (2 or 3))
    {
        return Results.BadRequest();
    }
    var g = store.FindGame(o.OrganizationId, r.OrganizationGameNumber);
    if (g == null)
    {
        return Results.NotFound();
    }
    if (!store.OpenPlaces(o).Any(p => p.Game == g && p.RoleId == r.OfficialRoleId) || store.Hindrance(o, g) != null)
    {
        return Results.Conflict();
    }
    var approval = o.ApprovedFor.First(x => x.OfficialRoleId == r.OfficialRoleId);
    var a = new AssignmentRow
    {
        Id = Store.NextId(store.Assignments, x => x.Id), OfficialId = o.Id, OrganizationGameNumber = g.OrganizationGameNumber,
        OfficialRoleId = r.OfficialRoleId, AssignmentStatusId = r.AssignmentStatusId,
        OfficialApprovedForId = r.OfficialApprovedForId != 0 ? r.OfficialApprovedForId : approval.Id,
        ApprovedForProfileItemId = r.ApprovedForProfileItemId != 0 ? r.ApprovedForProfileItemId : approval.ProfileItemId,
        IsAutoConfirm = r.IsAutoConfirm,
        ConfirmedDateTime = r.AssignmentStatusId == 3 ? DateTime.Now : null
    };
    store.Assignments.Add(a);
    return Results.Ok(a.Id);
});

// Accept a pending assignment (1 -> 3).
off.MapPost("assignments/{id:int}/confirm", (HttpContext c, int id) =>
    SetStatus(Off(c), id, from => from == 1, 3));

// Decline a pending (or confirmed) assignment (-> 4).
off.MapPost("assignments/{id:int}/reject", (HttpContext c, int id) =>
    SetStatus(Off(c), id, from => from is 1 or 3, 4));

// Withdraw a request (status 2).
off.MapDelete("assignments/{id:int}", (HttpContext c, int id) =>
{
    var a = store.Assignments.FirstOrDefault(x => x.Id == id && x.OfficialId == Off(c).Id);
    if (a == null)
    {
        return Results.NotFound();
    }
    if (a.AssignmentStatusId != 2)
    {
        return Results.Conflict();
    }
    store.Assignments.Remove(a);
    return Results.NoContent();
});

off.MapGet("roles", (HttpContext c) =>
    Off(c).ApprovedFor.Select(x => store.Roles.FirstOrDefault(r => r.Id == x.OfficialRoleId)).Where(r => r != null).Distinct().ToList());

// Open places matching the filter, split into those the official can take and those blocked or conflicting.
off.MapPost("games/available", (HttpContext c, PostRequestFilter f) => Search(Off(c), f, available: true));
off.MapPost("games/unavailable", (HttpContext c, PostRequestFilter f) => Search(Off(c), f, available: false));

// ---- Game reports ----

// The official's confirmed assignments of games that have started, with their report if any.
off.MapGet("game-reports", (HttpContext c) =>
{
    var o = Off(c);
    return store.Assignments.Where(a => a.OfficialId == o.Id && a.AssignmentStatusId == 3)
        .Select(a => (a, g: store.FindGame(o.OrganizationId, a.OrganizationGameNumber)))
        .Where(x => x.g != null && x.g.StartDateTime < DateTime.Now)
        .OrderByDescending(x => x.g!.StartDateTime)
        .Select(x => store.View(x.g!, x.a.OfficialRoleId, o, x.a, store.StatusText(x.a.AssignmentStatusId), store.StatusText(x.a.AssignmentStatusId)))
        .ToList();
});

off.MapGet("game-reports/{reportId:int}", (HttpContext c, int reportId) =>
    store.GameReports.FirstOrDefault(r => r.Id == reportId && r.OfficialId == Off(c).Id) is { } report ? Results.Ok(report) : Results.NotFound());

off.MapPost("games/{gameNumber:int}/game-reports", (HttpContext c, int gameNumber, GameReport body) =>
{
    var o = Off(c);
    var a = store.Assignments.FirstOrDefault(x => x.Id == body.AssignmentId && x.OfficialId == o.Id && x.OrganizationGameNumber == gameNumber);
    if (a == null || store.FindGame(o.OrganizationId, gameNumber) == null)
    {
        return Results.NotFound();
    }
    if (a.AssignmentStatusId != 3 || store.GameReports.Any(r => r.AssignmentId == a.Id))
    {
        return Results.Conflict();
    }
    body.Id = Store.NextId(store.GameReports, r => r.Id);
    body.OfficialId = o.Id;
    body.OrganizationGameNumber = gameNumber;
    store.GameReports.Add(body);
    return Results.Ok(body.Id);
});

// ---- The app ----

api.MapGet("apps/officials/end-of-life", () => store.EndOfLifeNotice);

app.Run();

IResult SetStatus(Official o, int id, Func<int, bool> allowedFrom, int to)
{
    var a = store.Assignments.FirstOrDefault(x => x.Id == id && x.OfficialId == o.Id);
    if (a == null)
    {
        return Results.NotFound();
    }
    if (!allowedFrom(a.AssignmentStatusId))
    {
        return Results.Conflict();
    }
    a.AssignmentStatusId = to;
    if (to == 3)
    {
        a.ConfirmedDateTime = DateTime.Now;
    }
    return Results.NoContent();
}

List<Assignment> Search(Official o, PostRequestFilter f, bool available) =>
    store.OpenPlaces(o)
        .Where(p => (!f.NarrowByDate || p.Game.StartDateTime.Date == f.GameDate.Date)
            && (f.OfficialRoleId == 0 || p.RoleId == f.OfficialRoleId)
            && (f.LevelOfPlayId == 0 || p.Game.LevelOfPlayId == f.LevelOfPlayId)
            && (f.LocationId == 0 || p.Game.LocationId == f.LocationId))
        .Select(p => (p, why: store.Hindrance(o, p.Game)))
        .Where(x => (x.why == null) == available)
        .Select(x => store.View(x.p.Game, x.p.RoleId, o, null, available ? "Available" : "Unavailable", x.why ?? "Available"))
        .ToList();

static void CopyBlock(OfficialAvailability from, OfficialAvailability to)
{
    to.StartTime = Plain(from.StartTime);
    to.EndTime = Plain(from.EndTime);
    to.StartDate = Plain(from.StartDate);
    to.EndDate = Plain(from.EndDate);
    to.RecurringFlag = from.RecurringFlag;
    to.RecurringDays = from.RecurringDays.Concat(Enumerable.Repeat(false, 7)).Take(7).ToList();
    to.Comments = from.Comments ?? "";
    to.BlockedFlag = from.BlockedFlag ?? "Y";
}

// The app sends local times with their offset; they are kept as plain local times.
static DateTime Plain(DateTime d) => DateTime.SpecifyKind(d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d, DateTimeKind.Unspecified);
static DateTime? PlainOrNull(DateTime? d) => d.HasValue ? Plain(d.Value) : null;

// Bodies the app sends (models.md).
record PostUserProfileRequest(string? Email, string? FirstName, string? LastName, string? Password, string? TimeZone);
record EmailRequest(string? Email);
record ClientEnvironment(string? App, string? Platform, string? Version);
record PostLocationBlock(int OfficialId, int LocationId, bool IsBlocked);
record PostRequest(int OfficialId, int OrganizationId, int OfficialApprovedForId, int ApprovedForProfileItemId, bool IsAdminAssign,
    bool HasGameChanged, int AssignmentStatusId, int OfficialRoleId, int OrganizationGameNumber, DateTime GameDateTime,
    DateTime GameEndDateTime, int GameLocationId, bool IsAutoConfirm, DateTime? ConfirmedDateTime);
record PostRequestFilter(int OrganizationId, int OfficialId, bool NarrowByDate, DateTime GameDate, int OfficialRoleId, int LevelOfPlayId, int LocationId);
