/*
 * Drives the page where an official fills in or views the report for a game assignment. Init takes
 * the Assignment and sets up the report's custom fields: they are read-only and keyed to the
 * existing report once one has been submitted. ViewIsAppearing then asks the API how many scores a
 * match has and loads either the saved report or a new one. It also loads the disposition list and
 * whether the official's role keeps score. SubmitButtonPressed validates the bound score strings,
 * copies them into the GameReport, creates it through the API and saves the custom fields under
 * the new report id. Init must run before the view appears, because both later methods read
 * Assignment.
 */
using BelbeLio.Helpers;
using BelbeLio.Models;
using BelbeLio.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Text;
using FreshMvvm;

namespace BelbeLio
{
    /// <summary>
    /// Every property below skips RaisePropertyChanged when the new value equals the old one, so
    /// bound controls only refresh on a real change.
    /// </summary>
    public class EditPostGameReportPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Set only by Init from the navigation data; the API calls elsewhere read its league,
        /// division, role and report ids.
        /// </summary>
        private Assignment _assignment;
        public Assignment Assignment
        {
            get { return _assignment; }
            set
            {
                if (Equals(_assignment, value))
                    return;

                _assignment = value;
                RaisePropertyChanged("Assignment");
            }
        }

        /// <summary>
        /// Either fetched from the API for a submitted report or newly created; submit writes
        /// scores, ids and disposition into it before sending.
        /// </summary>
        private GameReport _gameReport;
        public GameReport GameReport
        {
            get { return _gameReport; }
            set
            {
                if (Equals(_gameReport, value))
                    return;

                _gameReport = value;
                RaisePropertyChanged("GameReport");
            }
        }

        private List<Disposition> _dispositions;
        public List<Disposition> Dispositions
        {
            get { return _dispositions; }
            set
            {
                if (Equals(_dispositions, value))
                    return;

                _dispositions = value;
                RaisePropertyChanged("Dispositions");
            }
        }

        /// <summary>
        /// Position in Dispositions, offset from the stored DispositionId by two: DispositionId 2
        /// shows as index 0, and 5 as index 3.
        /// </summary>
        private int _dispositionIndex;
        public int DispositionIndex
        {
            get { return _dispositionIndex; }
            set
            {
                if (_dispositionIndex == value)
                    return;

                _dispositionIndex = value;
                RaisePropertyChanged("DispositionIndex");
            }
        }

        private Disposition _selectedDisposition;
        public Disposition SelectedDisposition
        {
            get { return _selectedDisposition; }
            set
            {
                if (Equals(_selectedDisposition, value))
                    return;

                _selectedDisposition = value;
                RaisePropertyChanged("SelectedDisposition");
            }
        }

        /// <summary>
        /// Raised to true when submit starts and lowered on each validation or API failure path, so
        /// the view can show submit in progress.
        /// </summary>
        private bool _ai;
        public bool Ai
        {
            get { return _ai; }
            set
            {
                if (_ai == value)
                    return;

                _ai = value;
                RaisePropertyChanged("Ai");
            }
        }

        /// <summary>
        /// Shared with CustomFieldHelper for both validating and saving; KeyId decides which report
        /// the field values belong to.
        /// </summary>
        public CustomFieldConfiguration customFieldsConfiguration;

        private bool _scoringEnabled;
        public bool ScoringEnabled
        {
            get { return _scoringEnabled; }
            set
            {
                if (_scoringEnabled == value)
                    return;

                _scoringEnabled = value;
                RaisePropertyChanged("ScoringEnabled");
            }
        }

        /// <summary>
        /// SingleResult and MultiResult are always set as a pair of opposite values, letting the
        /// view show either one score pair or the per-slot score entries.
        /// </summary>
        private bool _singleResult;
        public bool SingleResult
        {
            get { return _singleResult; }
            set
            {
                if (_singleResult == value)
                    return;

                _singleResult = value;
                RaisePropertyChanged("SingleResult");
            }
        }

        private bool _multiResult;
        public bool MultiResult
        {
            get { return _multiResult; }
            set
            {
                if (_multiResult == value)
                    return;

                _multiResult = value;
                RaisePropertyChanged("MultiResult");
            }
        }

        /// <summary>
        /// Single-score mode holds the score as text from an entry box; submit checks it and
        /// converts it with Convert.ToInt32.
        /// </summary>
        private string _homeScore;
        public string HomeScore
        {
            get { return _homeScore; }
            set
            {
                if (String.Equals(_homeScore, value, StringComparison.Ordinal))
                    return;

                _homeScore = value;
                RaisePropertyChanged("HomeScore");
            }
        }

        private string _awayScore;
        public string AwayScore
        {
            get { return _awayScore; }
            set
            {
                if (String.Equals(_awayScore, value, StringComparison.Ordinal))
                    return;

                _awayScore = value;
                RaisePropertyChanged("AwayScore");
            }
        }

        /// <summary>
        /// Equals on arrays compares references, so only assigning a new array notifies; writing
        /// one element, as submit does when zeroing, raises nothing.
        /// </summary>
        private string[] _homeScores;
        public string[] HomeScores
        {
            get { return _homeScores; }
            set
            {
                if (Equals(_homeScores, value))
                    return;

                _homeScores = value;
                RaisePropertyChanged("HomeScores");
            }
        }

        private string[] _awayScores;
        public string[] AwayScores
        {
            get { return _awayScores; }
            set
            {
                if (Equals(_awayScores, value))
                    return;

                _awayScores = value;
                RaisePropertyChanged("AwayScores");
            }
        }

        /// <summary>
        /// The first scoresPerMatch entries are true and the rest false; for 3 scores it is [true,
        /// true, true, false, false, false, false].
        /// </summary>
        private bool[] _scoresVisible;
        public bool[] ScoresVisible
        {
            get { return _scoresVisible; }
            set
            {
                if (Equals(_scoresVisible, value))
                    return;

                _scoresVisible = value;
                RaisePropertyChanged("ScoresVisible");
            }
        }

        /// <summary>
        /// Prepares the custom fields for the official game report category on a public page,
        /// tagged with the current organization and user; Init later sets whether they can be
        /// edited.
        /// </summary>
        public EditPostGameReportPageModel()
        {
            customFieldsConfiguration = new CustomFieldConfiguration();
            customFieldsConfiguration.CategoryId = CustomFieldHelper.CustomFieldCategory.OfficialGameReport;
            customFieldsConfiguration.IsPublicPage = true;
            customFieldsConfiguration.OrganizationId = CommonHelper.Instance.GetOrganizationId();
            customFieldsConfiguration.UserId = CommonHelper.Instance.GetUserId();
        }

        /// <summary>
        /// The Assignment from Init must be set before this runs; API failures are caught below and
        /// shown as alerts instead of being thrown.
        /// </summary>
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            try
            {
                // Any value above 1 switches the page to per-slot scoring.
                int scoresPerMatch = await ApiHelper.Instance.GetDivisionScoresPerMatch(Assignment.LeagueId, Assignment.DivisionId);
                if (scoresPerMatch > 1)
                {
                    SingleResult = false;
                    MultiResult = true;

                    // The score arrays and visibility flags are always seven long; only the first
                    // scoresPerMatch slots are filled or shown.
                    bool[] scoresVisible = new bool[7];
                    for (int i = 0; i < scoresPerMatch; i++)
                    {
                        scoresVisible[i] = true;
                    }
                    ScoresVisible = scoresVisible;
                }
                else
                {
                    SingleResult = true;
                    MultiResult = false;
                }

                // A submitted report is read back from the API so its scores can be shown;
                // otherwise the page starts from an empty report.
                if (Assignment.GameReportSubmitted)
                {
                    GameReport = await ApiHelper.Instance.GetOfficialGameReport(Assignment.PostGameReportId);

                    if (scoresPerMatch > 1)
                    {
                        var homeScores = new string[7];
                        var awayScores = new string[7];
                        for (int i = 0; i < scoresPerMatch; i++)
                        {
                            // Report slots are numbered from 1, so array index 0 holds slot 1.
                            homeScores[i] = GameReport.ResultHome(i + 1).ToString();
                            awayScores[i] = GameReport.ResultAway(i + 1).ToString();
                        }
                        HomeScores = homeScores;
                        AwayScores = awayScores;
                    }
                    else
                    {
                        HomeScore = GameReport.Result1Home.ToString();
                        AwayScore = GameReport.Result1Away.ToString();
                        // Empty arrays are also assigned in single-score mode, so HomeScores and
                        // AwayScores are not null after a submitted report loads.
                        HomeScores = new string[7];
                        AwayScores = new string[7];
                    }
                }
                else
                {
                    GameReport = new GameReport();
                    if(scoresPerMatch > 1)
                    {
                        HomeScores = new string[7];
                        AwayScores = new string[7];
                    }
                }

                Dispositions = CommonHelper.Instance.GetGameReportDispositions();
                // A DispositionId of 0 or less leaves DispositionIndex unchanged, so a new report
                // starts on whatever index the picker already holds.
                if (GameReport.DispositionId > 0)
                {
                    DispositionIndex = GameReport.DispositionId - 2;
                }
                // The picker bound its index before the list arrived; tell it once more.
                RaisePropertyChanged("DispositionIndex");

                // The role decides whether scores are required at all; submit reads ScoringEnabled
                // for both validation and for marking the report as scored.
                OfficialRole role = await ApiHelper.Instance.GetOfficialRole(Assignment.OfficialRoleId);
                ScoringEnabled = role.EnableScoring;
                // Set after the report is loaded, so the attended flag starts as true on every
                // appearance, even for a report fetched from the API.
                GameReport.OfficialAttended = true;
            }
            catch (ApiUnauthorizedException bex)
            {
                // Both catch blocks record the error with the current user id; the unauthorized
                // case also logs the user out after the alert.
                Crashes.TrackError(bex, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                await App.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException bex)
            {
                Crashes.TrackError(bex, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                await App.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        }

        /// <summary>
        /// A null initData leaves Assignment null; otherwise a submitted report makes the custom
        /// fields read-only and points them at that report's id.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData != null)
            {
                Assignment = (Assignment)initData;
                if (Assignment.GameReportSubmitted)
                {
                    customFieldsConfiguration.KeyId = Assignment.PostGameReportId;
                    customFieldsConfiguration.Enabled = false;
                }
                else
                {
                    customFieldsConfiguration.Enabled = true;
                }
            }
            else
            {
                Assignment = null;
            }
        }


        /// <summary>
        /// The getter builds a new Command each time it is read, so a binding keeps whichever
        /// instance it got when the page bound.
        /// </summary>
        public Command SubmitButtonPressed => new Command(async () =>
        {
            try
            {
                Ai = true;
                int officialId = CommonHelper.Instance.GetOfficialId();
                int assignmentId = Assignment.Id;

                // Fetched again here, so submit does not depend on the value ViewIsAppearing read.
                int scoresPerMatch = await ApiHelper.Instance.GetDivisionScoresPerMatch(Assignment.LeagueId, Assignment.DivisionId);
                List<string> validationErrors = new List<string>();
                // The disposition is judged by picker position, and index 0 maps to DispositionId
                // 2 further down.
                int selectedDisposition = DispositionIndex;
                // Scores are checked only when the role scores, the official attended and the
                // first disposition is picked; any other combination zeroes the scores below
                // instead, so the later Convert.ToInt32 calls always get digit strings that fit
                // an int or the literal "0".
                if (ScoringEnabled && GameReport.OfficialAttended && selectedDisposition == 0)
                {
                    if (scoresPerMatch > 1)
                    {
                        // Stops after the first slot with any error: with 3 slots and a blank home
                        // score in slot 2, that slot gives one message and slot 3 is never
                        // checked.
                        for (int i = 0; i < scoresPerMatch; i++)
                        {
                            if (string.IsNullOrWhiteSpace(HomeScores[i]))
                            {
                                validationErrors.Add("Home Team Scores Required.");
                            }
                            else if (!CommonHelper.Instance.IsDigitsOnly(HomeScores[i]) || !int.TryParse(HomeScores[i], out _))
                            {
                                validationErrors.Add("Home Team Scores Must Be Numbers Only.");
                            }

                            if (string.IsNullOrWhiteSpace(AwayScores[i]))
                            {
                                validationErrors.Add("Away Team Scores Required.");
                            }
                            else if (!CommonHelper.Instance.IsDigitsOnly(AwayScores[i]) || !int.TryParse(AwayScores[i], out _))
                            {
                                validationErrors.Add("Away Team Scores Must Be Numbers Only.");
                            }

                            if(validationErrors.Count > 0)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Home and away are checked separately, so up to two messages come from
                        // single-score mode.
                        if (string.IsNullOrWhiteSpace(HomeScore))
                        {
                            validationErrors.Add("Home Team Score Required.");
                        }
                        else if (!CommonHelper.Instance.IsDigitsOnly(HomeScore) || !int.TryParse(HomeScore, out _))
                        {
                            validationErrors.Add("Home Team Score Must Be Numbers Only.");
                        }

                        if (string.IsNullOrWhiteSpace(AwayScore))
                        {
                            validationErrors.Add("Away Team Score Required.");
                        }
                        else if (!CommonHelper.Instance.IsDigitsOnly(AwayScore) || !int.TryParse(AwayScore, out _))
                        {
                            validationErrors.Add("Away Team Score Must Be Numbers Only.");
                        }
                    }
                }
                else
                {
                    if (scoresPerMatch > 1)
                    {
                        for (int i = 0; i < scoresPerMatch; i++)
                        {
                            HomeScores[i] = "0";
                            AwayScores[i] = "0";
                        }
                    }
                    else
                    {
                        HomeScore = "0";
                        AwayScore = "0";
                    }
                }

                // Custom fields are validated only for an attended game, and are saved under the
                // same condition after the report is created.
                if (GameReport.OfficialAttended)
                {
                    validationErrors.AddRange(CustomFieldHelper.CustomFieldsValidate(customFieldsConfiguration)); 
                }

                if (validationErrors.Count > 0)
                {
                    StringBuilder validationMessage = new StringBuilder();
                    // The heading is singular for exactly one error; each error then follows on
                    // its own line after a blank line.
                    if (validationErrors.Count == 1)
                    {
                        validationMessage.Append("The following field is either incomplete or invalid:\n");
                    }
                    else
                    {
                        validationMessage.Append("The following fields are either incomplete or invalid:\n");
                    }

                    foreach (string error in validationErrors)
                    {
                        validationMessage.Append("\n" + error);
                    }

                    // Ai is lowered before the alert is awaited, so the page leaves the
                    // in-progress state while the message is on screen.
                    Ai = false;
                    await App.Current.MainPage.DisplayAlert("Unable To Submit Report", validationMessage.ToString(), "OK");

                    return;
                }

                // Scored and DispositionId are only touched when the role scores and the official
                // attended; otherwise the report keeps its loaded DispositionId.
                if (ScoringEnabled && GameReport.OfficialAttended)
                {
                    GameReport.Scored = true;
                    if (SelectedDisposition != null)
                    {
                        GameReport.DispositionId = SelectedDisposition.Id;
                    }
                    // Index 0 overrides any id taken from SelectedDisposition with 2, matching the
                    // offset used when the page loads.
                    if (DispositionIndex == 0)
                    {
                        GameReport.DispositionId = 2;
                    }
                }

                GameReport.OfficialId = officialId;
                GameReport.AssignmentId = assignmentId;

                // At this point every string is either a validated number or "0" from the zeroing
                // branch, so Convert.ToInt32 gets parseable input.
                if (scoresPerMatch > 1)
                {
                    for (int i = 0; i < scoresPerMatch; i++)
                    {
                        GameReport.ResultHome(i + 1, Convert.ToInt32(HomeScores[i]));
                        GameReport.ResultAway(i + 1, Convert.ToInt32(AwayScores[i]));
                    }
                }
                else
                {
                    GameReport.Result1Home = Convert.ToInt32(HomeScore);
                    GameReport.Result1Away = Convert.ToInt32(AwayScore);
                }

                // Blank or whitespace comments and reasons are sent as empty strings, not left as
                // they were.
                if (String.IsNullOrWhiteSpace(GameReport.GameComments))
                {
                    GameReport.GameComments = "";
                }

                if (String.IsNullOrWhiteSpace(GameReport.NoAttendReason))
                {
                    GameReport.NoAttendReason = "";
                }

                // The returned id must exist before the custom fields are saved, because it
                // becomes their KeyId.
                int gameReportId = await ApiHelper.Instance.CreateOfficialGameReport(GameReport, Assignment.OrganizationGameNumber);

                customFieldsConfiguration.KeyId = gameReportId;
                if (GameReport.OfficialAttended)
                {
                    await CustomFieldHelper.CustomFieldsSaveData(customFieldsConfiguration);
                }

                await App.Current.MainPage.DisplayAlert("Game Report Submitted", "You have submitted the game report for " + Assignment.GameDescription + ".", "OK");
                // Only reached after the report and its custom fields are saved; an API failure
                // above jumps to the catch blocks and the page stays open.
                await CoreMethods.PopPageModel(false, true);
            }
            catch (ApiUnauthorizedException bex)
            {
                // Mirrors the handling in ViewIsAppearing, but also lowers Ai so the page leaves
                // the in-progress state.
                Crashes.TrackError(bex, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                Ai = false;
                await App.Current.MainPage.DisplayAlert(CommonHelper.UNAUTHORIZED_LOGOUT_HEADER, CommonHelper.UNAUTHORIZED_LOGOUT_MESSAGE, CommonHelper.UNAUTHORIZED_LOGOUT_BUTTON);
                CommonHelper.Instance.Logout();
            }
            catch (ApiException bex)
            {
                Crashes.TrackError(bex, new Dictionary<string, string> { { "User", CommonHelper.Instance.GetUserId().ToString() } });
                Ai = false;
                await App.Current.MainPage.DisplayAlert(CommonHelper.SERVICE_ERROR_HEADER, CommonHelper.SERVICE_ERROR_MESSAGE, CommonHelper.SERVICE_ERROR_BUTTON);
            }
        });
    }
}
