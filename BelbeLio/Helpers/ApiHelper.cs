using BelbeLio.Models;
using BelbeLio.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BelbeLio.Helpers
{
    /// <summary>
    /// The officials API, JSON both ways. Failures reach the
    /// callers the way they test them: a 401 throws ApiUnauthorizedException (except
    /// GetUserProfileAsync, which answers null), no answer or a 5xx throws ApiException, and a
    /// refused change (400, 404, 409) gives false, 0 or -1 as each caller reads it. A call whose
    /// caller has no such value throws ApiException for a refusal too. A GET of a single thing
    /// answers null (false, 0) on a 404; a GET of a list throws ApiException then.
    /// </summary>
    public sealed class ApiHelper
    {
        private const string DEFAULT_API_URL = "https://api.lanvolin.com/";

        private static readonly ApiHelper instance = new ApiHelper();

        private readonly HttpClient client;

        ApiHelper()
        {
            // Runs and tests point the app at another service with LANVOLIN_API_URL.
            string url = Environment.GetEnvironmentVariable("LANVOLIN_API_URL");
            if (string.IsNullOrWhiteSpace(url))
            {
                url = DEFAULT_API_URL;
            }
            // Relative routes are appended to the base address only when it ends with a slash.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }

            client = new HttpClient { BaseAddress = new Uri(url) };
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public static ApiHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public Uri BaseAddress
        {
            get
            {
                return client.BaseAddress;
            }
        }

        /// <summary>
        /// Basic authentication for every later call.
        /// </summary>
        public void SetAuthenticationHeaderValue(string email, string password)
        {
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":" + password));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        }

        #region Users

        /// <summary>
        /// Null for wrong credentials, so the login page can say so. An account that is not active
        /// is still answered (StatusId other than 1).
        /// </summary>
        public async Task<UserProfile> GetUserProfileAsync()
        {
            try
            {
                return await GetOneAsync<UserProfile>("api/users/me");
            }
            catch (ApiUnauthorizedException)
            {
                return null;
            }
        }

        /// <summary>
        /// The new user's id; 0 when the account already exists, -1 when the service refuses it
        /// otherwise.
        /// </summary>
        public async Task<int> PostUserProfileAsync(PostUserProfileRequest request)
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Post, "api/users", request))
            {
                if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    return 0;
                }
                if (IsRefused(response))
                {
                    return -1;
                }
                return await ReadAsync<int>(response);
            }
        }

        /// <summary>
        /// False when no account has this email.
        /// </summary>
        public Task<bool> PostForgotPasswordAsync(string email)
        {
            return ChangeAsync(HttpMethod.Post, "api/users/forgot-password", new { Email = email });
        }

        public Task PostLogonHistoryAsync(ClientEnvironment clientEnvironment)
        {
            return SendOrThrowAsync(HttpMethod.Post, "api/users/me/logons", clientEnvironment);
        }

        public Task UpdatePendingOfficialUserConnections(PostUpdateUserConnectionsRequest request)
        {
            return SendOrThrowAsync(HttpMethod.Post, "api/users/me/connections", request);
        }

        public Task<List<Organization>> GetOfficialOrganizations()
        {
            return GetAsync<List<Organization>>("api/users/me/organizations");
        }

        #endregion

        #region Organizations

        public Task<List<Official>> GetOfficialsByOrganization(int organizationId)
        {
            return GetAsync<List<Official>>($"api/organizations/{organizationId}/officials");
        }

        /// <summary>
        /// The new official's id; 0 when the service refuses it.
        /// </summary>
        public Task<int> CreateOfficial(Official official, int organizationId)
        {
            return PostForIdAsync($"api/organizations/{organizationId}/officials", official, 0);
        }

        public Task<List<OfficialStatus>> GetOfficialStatuses(int organizationId)
        {
            return GetAsync<List<OfficialStatus>>($"api/organizations/{organizationId}/official-statuses");
        }

        public Task<List<Organization>> GetOrganizationsByCode(string code)
        {
            return GetAsync<List<Organization>>("api/organizations?selfRegistrationCode=" + Uri.EscapeDataString(code));
        }

        public Task<Organization> GetOrganization(int organizationId)
        {
            return GetOneAsync<Organization>($"api/organizations/{organizationId}");
        }

        /// <summary>
        /// The organization of the session.
        /// </summary>
        public Task<Organization> GetOfficialOrganization()
        {
            return GetOrganization(CommonHelper.Instance.GetOrganizationId());
        }

        public Task<List<Location>> GetOfficialOrganizationLocations()
        {
            return GetAsync<List<Location>>($"api/organizations/{CommonHelper.Instance.GetOrganizationId()}/locations");
        }

        public Task<OfficialRole> GetOfficialRole(int officialRoleId)
        {
            return GetOneAsync<OfficialRole>($"api/organizations/{CommonHelper.Instance.GetOrganizationId()}/roles/{officialRoleId}");
        }

        public Task<int> GetDivisionScoresPerMatch(int leagueId, int divisionId)
        {
            return GetOneAsync<int>($"api/organizations/{CommonHelper.Instance.GetOrganizationId()}/leagues/{leagueId}/divisions/{divisionId}/scores-per-match");
        }

        /// <summary>
        /// One assignment per official on the game.
        /// </summary>
        public Task<List<Assignment>> GetGameAssignments(int organizationGameNumber)
        {
            return GetAsync<List<Assignment>>($"api/organizations/{CommonHelper.Instance.GetOrganizationId()}/games/{organizationGameNumber}/assignments");
        }

        /// <summary>
        /// True when the game still has a role open to the session's official.
        /// </summary>
        public Task<bool> GetAvailableOfficialsForGame(int organizationGameNumber)
        {
            return GetOneAsync<bool>($"api/organizations/{CommonHelper.Instance.GetOrganizationId()}/games/{organizationGameNumber}/openings?officialId={CommonHelper.Instance.GetOfficialId()}");
        }

        public Task<List<CustomFieldAndValue>> GetCustomFieldsByCategory(int organizationId, int categoryId, int subCategoryId, int keyId, int subKeyId)
        {
            return GetAsync<List<CustomFieldAndValue>>($"api/organizations/{organizationId}/custom-fields?categoryId={categoryId}&subCategoryId={subCategoryId}&keyId={keyId}&subKeyId={subKeyId}");
        }

        public Task<int> CreateCustomFieldValue(PostCustomFieldValue customFieldValue)
        {
            return PostForIdAsync("api/custom-field-values", customFieldValue);
        }

        public Task UpdateCustomFieldValue(PostCustomFieldValue customFieldValue)
        {
            return SendOrThrowAsync(HttpMethod.Put, $"api/custom-field-values/{customFieldValue.Id}", customFieldValue);
        }

        #endregion

        #region Officials

        /// <summary>
        /// The official of the session.
        /// </summary>
        public Task<Official> GetCurrentOfficial()
        {
            return GetOneAsync<Official>(OfficialRoute(""));
        }

        public Task<bool> PutOfficial(Official official)
        {
            return ChangeAsync(HttpMethod.Put, $"api/officials/{official.Id}", official);
        }

        public Task<List<Organization>> GetOfficialAssociatedOrganizations(int officialId)
        {
            return GetAsync<List<Organization>>($"api/officials/{officialId}/associated-organizations");
        }

        /// <summary>
        /// Null when there is no such associated organization.
        /// </summary>
        public Task<AssociatedOrganization> GetOfficialLocationAssociatedOrganization(int locationAssociatedOrganizationId)
        {
            return GetOneAsync<AssociatedOrganization>(OfficialRoute($"/associated-organizations/{locationAssociatedOrganizationId}"));
        }

        public Task CreateOfficialAssociatedOrganization(int associatedOrganizationId)
        {
            return SendOrThrowAsync(HttpMethod.Post, OfficialRoute($"/associated-organizations/{associatedOrganizationId}"), null);
        }

        public Task<List<OfficialAvailability>> GetOfficialAvailabilityBlocks()
        {
            return GetAsync<List<OfficialAvailability>>(OfficialRoute("/availability-blocks"));
        }

        public Task<bool> PostOfficialAvailabilityBlock(PostAvailabilityBlock block)
        {
            return ChangeAsync(HttpMethod.Post, OfficialRoute("/availability-blocks"), block);
        }

        public Task<bool> PutOfficialAvailabilityBlock(PostAvailabilityBlock block, int blockId)
        {
            return ChangeAsync(HttpMethod.Put, OfficialRoute($"/availability-blocks/{blockId}"), block);
        }

        public Task<bool> DeleteAvailabilityBlock(int blockId)
        {
            return ChangeAsync(HttpMethod.Delete, OfficialRoute($"/availability-blocks/{blockId}"), null);
        }

        public Task<List<OfficialLocationAvailability>> GetOfficialLocationBlocks()
        {
            return GetAsync<List<OfficialLocationAvailability>>(OfficialRoute("/location-blocks"));
        }

        public Task<bool> PostOfficialLocationBlock(PostLocationBlock block)
        {
            return ChangeAsync(HttpMethod.Post, OfficialRoute("/location-blocks"), block);
        }

        public Task<bool> DeleteLocationBlock(int blockId)
        {
            return ChangeAsync(HttpMethod.Delete, OfficialRoute($"/location-blocks/{blockId}"), null);
        }

        /// <summary>
        /// The official's own assignments, every status.
        /// </summary>
        public Task<List<Assignment>> GetOfficialAssignments()
        {
            return GetAsync<List<Assignment>>(OfficialRoute("/assignments"));
        }

        /// <summary>
        /// The new assignment's id; 0 when the service refuses it (the role is no longer open).
        /// </summary>
        public Task<int> CreateOfficialAssignment(PostRequest request)
        {
            return PostForIdAsync(OfficialRoute("/assignments"), request, 0);
        }

        public Task<bool> ConfirmAssignment(int assignmentId)
        {
            return ChangeAsync(HttpMethod.Post, OfficialRoute($"/assignments/{assignmentId}/confirm"), null);
        }

        public Task<bool> RejectAssignment(int assignmentId)
        {
            return ChangeAsync(HttpMethod.Post, OfficialRoute($"/assignments/{assignmentId}/reject"), null);
        }

        public Task<bool> DeleteAssignment(int assignmentId)
        {
            return ChangeAsync(HttpMethod.Delete, OfficialRoute($"/assignments/{assignmentId}"), null);
        }

        public Task<List<OfficialRole>> GetOfficialApprovedForRoles()
        {
            return GetAsync<List<OfficialRole>>(OfficialRoute("/roles"));
        }

        public Task<List<Assignment>> GetAvailableGamesForOfficial(PostRequestFilter filter)
        {
            return PostForAsync<List<Assignment>>(OfficialRoute("/games/available"), filter);
        }

        public Task<List<Assignment>> GetUnavailableGamesForOfficial(PostRequestFilter filter)
        {
            return PostForAsync<List<Assignment>>(OfficialRoute("/games/unavailable"), filter);
        }

        /// <summary>
        /// The official's past confirmed assignments, each with its report id once submitted.
        /// </summary>
        public Task<List<Assignment>> GetOfficialGameReports()
        {
            return GetAsync<List<Assignment>>(OfficialRoute("/game-reports"));
        }

        public Task<GameReport> GetOfficialGameReport(int postGameReportId)
        {
            return GetOneAsync<GameReport>(OfficialRoute($"/game-reports/{postGameReportId}"));
        }

        /// <summary>
        /// The new report's id. Its caller has no value for a refusal, so a refusal throws
        /// ApiException.
        /// </summary>
        public Task<int> CreateOfficialGameReport(GameReport gameReport, int organizationGameNumber)
        {
            return PostForIdAsync(OfficialRoute($"/games/{organizationGameNumber}/game-reports"), gameReport);
        }

        #endregion

        #region Apps

        public Task<EndOfLifeNotice> GetOfficialsEndOfLifeNotice()
        {
            return GetOneAsync<EndOfLifeNotice>("api/apps/officials/end-of-life");
        }

        #endregion

        #region Requests

        private static string OfficialRoute(string rest)
        {
            return $"api/officials/{CommonHelper.Instance.GetOfficialId()}{rest}";
        }

        /// <summary>
        /// Sends one request with an optional JSON body and answers the response, its content
        /// already read. A 401 throws ApiUnauthorizedException; no answer, a timeout or a 5xx
        /// throws ApiException.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, object body)
        {
            var request = new HttpRequestMessage(method, route);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (HttpRequestException)
            {
                throw new ApiException();
            }
            catch (OperationCanceledException)
            {
                // HttpClient's timeout.
                throw new ApiException();
            }
            finally
            {
                request.Dispose();
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                throw new ApiUnauthorizedException();
            }
            if ((int)response.StatusCode >= 500)
            {
                response.Dispose();
                throw new ApiException();
            }
            return response;
        }

        /// <summary>
        /// 400, 404, 409 and the other 4xx left after SendAsync: the service refused the call.
        /// </summary>
        private static bool IsRefused(HttpResponseMessage response)
        {
            int status = (int)response.StatusCode;
            return status >= 400 && status < 500;
        }

        /// <summary>
        /// The JSON body of a successful response; anything else throws ApiException.
        /// </summary>
        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiException();
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (JsonException)
            {
                throw new ApiException();
            }
        }

        /// <summary>
        /// For lists: any failure throws ApiException.
        /// </summary>
        private async Task<T> GetAsync<T>(string route)
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Get, route, null))
            {
                return await ReadAsync<T>(response);
            }
        }

        /// <summary>
        /// For a single thing: a 404 answers default(T), that is null, false or 0.
        /// </summary>
        private async Task<T> GetOneAsync<T>(string route)
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Get, route, null))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return default(T);
                }
                return await ReadAsync<T>(response);
            }
        }

        private async Task<T> PostForAsync<T>(string route, object body)
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Post, route, body))
            {
                return await ReadAsync<T>(response);
            }
        }

        /// <summary>
        /// The new id the service answers; a refusal answers refusedValue, or throws ApiException
        /// when there is none.
        /// </summary>
        private async Task<int> PostForIdAsync(string route, object body, int? refusedValue = null)
        {
            using (HttpResponseMessage response = await SendAsync(HttpMethod.Post, route, body))
            {
                if (refusedValue.HasValue && IsRefused(response))
                {
                    return refusedValue.Value;
                }
                return await ReadAsync<int>(response);
            }
        }

        /// <summary>
        /// True when the service made the change, false when it refused it.
        /// </summary>
        private async Task<bool> ChangeAsync(HttpMethod method, string route, object body)
        {
            using (HttpResponseMessage response = await SendAsync(method, route, body))
            {
                if (IsRefused(response))
                {
                    return false;
                }
                if (!response.IsSuccessStatusCode)
                {
                    throw new ApiException();
                }
                return true;
            }
        }

        /// <summary>
        /// For calls whose callers have no value for a refusal: any failure throws ApiException.
        /// </summary>
        private async Task SendOrThrowAsync(HttpMethod method, string route, object body)
        {
            using (HttpResponseMessage response = await SendAsync(method, route, body))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new ApiException();
                }
            }
        }

        #endregion
    }
}
