/*
 * Shows one invitation as a list: a row per invitation detail, then a notes row, a comment row and
 * the invitation's activity rows. SetAndStartActivity packs the invitation and the status list as
 * JSON into the intent, and OnCreate unpacks them and shows the passed invitation at once. Each
 * OnResume or pull to refresh fetches the invitation and its activities again on a background
 * thread, after which LoadViews rebuilds the rows. OpenRow maps a tapped position back onto
 * details, which LoadViews rebuilds together with the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Droid
{
    /// <summary>
    /// One invitation of a company location to a project: its detail per code (the tapped code first), its notes and its
    /// comment open from here; the invitation's activity follows. The invitation is read again each time the screen shows.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class InvitationToBidActivity : MasterActivity
    {
        /// <summary>
        /// Replaced by the fresh copy after each successful load; its invitationKey and location
        /// key drive the next load.
        /// </summary>
        Invitation invitation;
        /// <summary>
        /// Not used here except to be passed on to the detail screen.
        /// </summary>
        List<InvitationStatus> allStatus;
        /// <summary>
        /// codeId picks the detail listed first; projectId scopes the activities that are fetched.
        /// </summary>
        string codeId, projectId;
        /// <summary>
        /// Holds the details in row order, so any position below its count is a detail row.
        /// </summary>
        List<InvitationDetail> details;
        RecyclerView recyclerView;
        SwipeRefreshLayout swipeRefreshLayout;

        public static void SetAndStartActivity(Activity context, Invitation invitation, List<InvitationStatus> allStatus, string codeId, string projectId)
        {
            MainMenu.Instance.menuOpen = false;
            Bundle bundle = new Bundle();
            // The invitation and the statuses travel as JSON strings under the keys that OnCreate
            // reads back.
            bundle.PutString("keyInvitatioInfoObject", JsonConvert.SerializeObject(invitation));
            bundle.PutString("keyInvitationAllStatusListJson", JsonConvert.SerializeObject(allStatus));
            bundle.PutString("keyCodeId", codeId);
            bundle.PutString(ZALLENEXGlobal.ProjectId, projectId);
            Intent intent = new Intent(context, typeof(InvitationToBidActivity));
            intent.PutExtras(bundle);
            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            invitation = JsonConvert.DeserializeObject<Invitation>(Intent.GetStringExtra("keyInvitatioInfoObject"));
            allStatus = JsonConvert.DeserializeObject<List<InvitationStatus>>(Intent.GetStringExtra("keyInvitationAllStatusListJson"));
            codeId = Intent.GetStringExtra("keyCodeId");
            projectId = Intent.GetStringExtra(ZALLENEXGlobal.ProjectId);

            contentFrame.AddView(LayoutInflater.Inflate(Resource.Layout.RecyclerView, null));
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerV);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeRefreshLayout.Refresh += (sender, e) => Populate();

            TitleIcon = "\uE062";
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
            HideFloatingButton(this);
            // Shows the invitation as passed in, without activity rows, until the load in OnResume
            // replaces it.
            LoadViews(null);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Populate();
        }

        void Populate()
        {
            // Without a network the refresh spinner stops and nothing is loaded.
            if (!UtilitiesHelper.CheckForNetwork(this))
            {
                swipeRefreshLayout.Refreshing = false;
                return;
            }
            ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(() =>
            {
                // The two requests run one after the other on the same thread; the activities are
                // fetched for the project and the invitation's location.
                Response<Invitation> invitationResponse = InvitationDA.GetOneInvitation(invitation.invitationKey);
                Response<List<ProjectInvitationActivity>> activitiesResponse = InvitationDA.GetProjectInvitationActivities(projectId, invitation.location.locationInformation.locationKey);
                RunOnUiThread(() =>
                {
                    switch (invitationResponse.Status)
                    {
                        case StatusCode.Successful:
                            invitation = invitationResponse.ResponseObject;
                            // A failed activities request still shows the invitation, only without
                            // activity rows.
                            LoadViews(activitiesResponse.Status == StatusCode.Successful ? activitiesResponse.ResponseObject : null);
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(this, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            LoginActivity.GoToLogin(this);
                            break;
                        case StatusCode.AuthorizationError:
                            Toast.MakeText(this, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;
                        case StatusCode.NetworkError:
                            Toast.MakeText(this, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                            break;
                        case StatusCode.SerializationError:
                            Toast.MakeText(this, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                            break;
                        default:
                            // Any other failure shows the server's message when there is one, or
                            // else the status name with an error label.
                            Toast.MakeText(this, invitationResponse.ErrorResponseObject != null ? invitationResponse.ErrorResponseObject.message : invitationResponse.Status + " " + GeneralString.LabelError, ToastLength.Long).Show();
                            break;
                    }
                    // The dialog and the spinner close in every case, after the switch.
                    progressDialog.Dismiss();
                    swipeRefreshLayout.Refreshing = false;
                });
            })).Start();
        }

        void LoadViews(List<ProjectInvitationActivity> activities)
        {
            ZALLENEXTitle = invitation.location.GetCompanyAndLocationName().Trim();
            // OrderBy puts false before true and keeps equal keys in their order, so the detail
            // for codeId comes first and the rest keep their order: with codes [X, Y, Z] and
            // codeId Y, the rows are Y, X, Z.
            details = invitation.invitationDetails.OrderBy(detail => detail.code.codeKey != codeId).ToList();
            List<GeneralItem> rows = details.ConvertAll(detail => new GeneralItem { ItemName = detail.code.GetCodeName() + " (" + detail.invitationStatus.name + ")", ItemIcon = "\uE062" });
            rows.Add(new GeneralItem { ItemName = GeneralString.LabelNotes, ItemIcon = "1" });
            // The comment row adds the comment after a colon only when there is one.
            rows.Add(new GeneralItem { ItemName = InvitationString.LabelInvitationComment + (string.IsNullOrEmpty(invitation.comment) ? string.Empty : ": " + invitation.comment), ItemIcon = "\uE03A" });
            foreach (ProjectInvitationActivity activity in activities ?? new List<ProjectInvitationActivity>())
            {
                // An activity whose code matches no detail gets no code name after its text.
                InvitationDetail detail = details.Find(d => d.code.codeKey == activity.codeKey);
                rows.Add(new GeneralItem { ItemName = UtilitiesHelper.ConvertDateToString(activity.date) + " " + activity.activity + (detail == null ? string.Empty : " - " + detail.code.GetCodeName()), ItemIcon = "\uE05F" });
            }
            var adapter = new GeneralItemAdapter(this, rows);
            adapter.ItemClick += OpenRow;
            recyclerView.SetAdapter(adapter);
        }

        void OpenRow(object sender, int position)
        {
            // With 3 details, positions 0 to 2 open those details, 3 opens the notes and 4 the
            // comment; positions 5 and above, the activity rows, open nothing.
            if (position < details.Count)
            {
                InvitationDetailActivity.SetAndStartActivity(this, invitation, details[position].invitationDetailKey, projectId, allStatus);
            }
            else if (position == details.Count)
            {
                InvitationNotesActivity.SetAndStartActivity(this, invitation);
            }
            else if (position == details.Count + 1)
            {
                InvitationCommentActivity.SetAndStartActivity(this, invitation);
            }
        }
    }
}
