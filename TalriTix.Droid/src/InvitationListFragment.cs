/*
 * Shows the invitations of one project for one code as a recycler list of company locations, each
 * row with a status spinner and a detail screen. OnCreateView reads the project, code and search
 * text from the fragment arguments and builds the title bar. Populate then fetches statuses and
 * invitations on a worker thread and, back on the UI thread, hands both responses to the two
 * Handle methods, statuses first so the new adapter gets the status list. DoFilter narrows the
 * location and invitation lists together, and the click handlers pick the filtered or full list
 * depending on whether the activity's search view is expanded. Most state is static, so it is
 * shared across instances of the fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

using Newtonsoft.Json;

using TalriTix.Core;

namespace TalriTix.Droid
{
    public class InvitationListFragment : MasterFragment_ListAndSearchWithFab
    {
        /// <summary>
        /// Raw invitation response from the latest Populate; the worker thread assigns it and the
        /// UI thread reads it.
        /// </summary>
        public Response<List<Invitation>> projectInvitationResponse;
        /// <summary>
        /// Invitations grouped by company location for the current code; this list backs the
        /// adapter when no search is active.
        /// </summary>
        static List<LocationWithInvitationsByCode> companylocationWithInvitations = new List<LocationWithInvitationsByCode>();
        private LocationWithInvitationAdapter locationWithInvitationAdapter;

        BidProjectDetailActivity myBidProjectDetailActivity;

        /// <summary>
        /// Filled by DoFilter; the filtered location list backs the adapter during a search, and
        /// the filtered invitations are indexed by tap position while search is open.
        /// </summary>
        static List<LocationWithInvitationsByCode> companyLocationFilterList;
        static List<Invitation> invitationFilterList;
        static List<Invitation> invitationList;

        /// <summary>
        /// Set from the fragment arguments and read by the data calls and the adapters; being
        /// static, they hold the values of the most recently created instance.
        /// </summary>
        public static string codeId;
        public static string codeName;
        public static string projectId;
        public static string invitationId;

        public static int locationSelectedPosition;
        static MiddleToolBar myLocationBar;

        /// <summary>
        /// Statuses are fetched only while invitationAllStatusList is still null, so this response
        /// is normally requested once per process.
        /// </summary>
        static Response<List<InvitationStatus>> invitationStatusResponse;
        public static List<InvitationStatus> invitationAllStatusList;
        static List<InvitationStatus> invitationStatusToShow;
        public static string myNewStatusKey;

        public static string myInvitationDetailSelectedKey;

        public static Response<Invitation> invitationResponse;

        public InvitationListFragment() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs first because the fields used below are read after it. The local
            // search row is hidden because filtering here is driven through the activity's
            // searchItem state.
            base.OnCreateView(inflater, container, savedInstanceState);
            linearLayoutSearch.Visibility = ViewStates.Gone;

            // The cast throws InvalidCastException under any other host activity; both click
            // handlers read searchItem from this activity.
            myBidProjectDetailActivity = (BidProjectDetailActivity)Activity;
            myLastClickTime = 0L;
            // Bundle keys are matched case-sensitively, and the code name key starts with a
            // capital K, unlike the others.
            projectId = Arguments.GetString("keyProjectDetailId");
            codeId = Arguments.GetString("keyCodeId");
            codeName = Arguments.GetString("KeyCodeName");

            textForSearch = Arguments.GetString("keyCompanyTextForSearch");

            // The middle toolbar shows the code name centred, with a back arrow and the go-to-code
            // action.
            myLocationBar = new MiddleToolBar(myContext, rootView);
            myLocationBar.SetNavigationBarTextTitleCenter(codeName);
            myLocationBar.ShowLeftArrow();
            myLocationBar.SetClickAndIconForGoToCode();

            return rootView;
        }

        public override void Populate()
        {

            // Without a network nothing is fetched, and the current list stays as it is.
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            if (connectionON)
            {
                // The dialog is shown on the UI thread before the worker starts. It is closed in
                // the UI callback after both responses are handled.
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate ()
                {
                    // On later calls no new request is made, and HandleInviteStatusResponse
                    // handles the static response from the earlier fetch again.
                    if (invitationAllStatusList == null)
                    {
                        invitationStatusResponse = InvitationDA.GetInvitationDetailStatuses();
                    }


                    // This blocking call runs on the worker thread, which keeps the UI thread
                    // free.
                    projectInvitationResponse = ProjectDA.GetProjectInvitations(projectId, codeId);

                    myContext.RunOnUiThread(() =>
                    {
                        // This must run before the invitation handler, which passes
                        // invitationAllStatusList to the new adapter.
                        HandleInviteStatusResponse();


                        HandleLocationWithInvitationForListResponse();
                        // The swipe indicator is also cleared, so a pull-to-refresh that triggered
                        // this call stops spinning.
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        swipeToRefreshLayout.Refreshing = false;
                    });
                })).Start();
            }
        }

        public void DoFilter(string filter)
        {
            // Matching is case-insensitive on the text "company (location)". For example, the
            // filter "nor" keeps Acme (North), because "acme (north)" contains "nor". An empty
            // filter keeps every item, and a null source list gives an empty result.
            companyLocationFilterList = companylocationWithInvitations != null ? companylocationWithInvitations.FindAll((companyLocation) => ((companyLocation.companyName + " (" + companyLocation.locationName + ")")).ToLower().Contains(filter.ToLower())) : new List<LocationWithInvitationsByCode>();

            // The invitations are filtered by the same rule, so OpenInvitationInfoDetail has a
            // filtered list to index while search is open.
            invitationFilterList = invitationList != null ? invitationList.FindAll((invitation) => ((invitation.location.companyInformation.name + " (" + invitation.location.locationInformation.name + ")")).ToLower().Contains(filter.ToLower())) : new List<Invitation>();

            // Only the location matches decide between the empty message and a new adapter.
            if (companyLocationFilterList.Count == 0)
            {
                textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
                emptyView.Visibility = ViewStates.Visible;
            }
            else
            {
                emptyView.Visibility = ViewStates.Gone;
                // A new adapter is built on every filter pass rather than updating the current
                // one.
                locationWithInvitationAdapter = new LocationWithInvitationAdapter(myBidProjectDetailActivity, companyLocationFilterList, invitationAllStatusList, projectId, codeId);

                recyclerView.SetAdapter(locationWithInvitationAdapter);
                // Removing before adding leaves exactly one subscription per handler; on a new
                // adapter the removal does nothing.
                locationWithInvitationAdapter.ItemClick -= OpenInvitationInfoDetail;
                locationWithInvitationAdapter.ItemClick += OpenInvitationInfoDetail;
                locationWithInvitationAdapter.SpinnerClick -= OnSpinnerClicked;
                locationWithInvitationAdapter.SpinnerClick += OnSpinnerClicked;
            }
        }
        public void HandleLocationWithInvitationForListResponse()
        {
            // Each failure status gets its own feedback; only Successful rebuilds the list.
            switch (projectInvitationResponse.Status)
            {
                case StatusCode.Successful:
                    // Grouping by code is done in ProjectDA, and the ungrouped invitations are
                    // kept as well. The filter list is reset to the full list, so an old search
                    // result is not reused.
                    companylocationWithInvitations = ProjectDA.GetLocationWithInvitationsByCode(projectInvitationResponse.ResponseObject, codeId);
                    invitationList = projectInvitationResponse.ResponseObject;
                    invitationFilterList = invitationList;

                    emptyView.Visibility = ViewStates.Gone;
                    locationWithInvitationAdapter = new LocationWithInvitationAdapter(myBidProjectDetailActivity, companylocationWithInvitations, invitationAllStatusList, projectId, codeId);
                    recyclerView.SetAdapter(locationWithInvitationAdapter);
                    locationWithInvitationAdapter.ItemClick -= OpenInvitationInfoDetail;
                    locationWithInvitationAdapter.ItemClick += OpenInvitationInfoDetail;
                    locationWithInvitationAdapter.SpinnerClick -= OnSpinnerClicked;
                    locationWithInvitationAdapter.SpinnerClick += OnSpinnerClicked;
                    break;
                // An empty server response shows the empty view with the generic empty-list
                // message instead of a toast.
                case StatusCode.EmptyResponseException:
                    textViewEmptyMessage.Text = GeneralString.LabelEmptyList;
                    emptyView.Visibility = ViewStates.Visible;

                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                // A passport key error logs the user out: GoToLogin clears stored preferences and
                // restarts the login screen on a cleared task.
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                case StatusCode.ClientError:
                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                    break;
                // For any unlisted status, the server's message is shown when an error object came
                // back; otherwise the status name is shown, followed by the error label.
                default:
                    if (projectInvitationResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, projectInvitationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, projectInvitationResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the status catalogue on success. On failure the stored list is left as it was,
        /// which is still null after a first failure, and that value is then passed on to the
        /// adapter.
        /// </summary>
        private void HandleInviteStatusResponse()
        {
            switch (invitationStatusResponse.Status)
            {
                case StatusCode.Successful:
                    invitationAllStatusList = invitationStatusResponse.ResponseObject;

                    break;
                case StatusCode.EmptyResponseException:
                    Toast.MakeText(myContext, BidProjectDetailString.LabelThereAreNoStatusToShow, ToastLength.Long).Show();
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                default:
                    if (invitationStatusResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, invitationStatusResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, invitationStatusResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        /*  ==================    Section Event Handlers    ====================\  */

        void OnSpinnerClicked(object sender, PositionAndButtonArgs positionAndButtonArgs)
        {
            // The tap position refers to the list the recycler currently shows, so the filtered
            // list is used while the search view is expanded.
            List<LocationWithInvitationsByCode> locationWithInvitationsList = myBidProjectDetailActivity.searchItem.IsActionViewExpanded ? companyLocationFilterList : companylocationWithInvitations;
            // The spinner manager gets the row's invitation detail key, the statuses enabled for
            // that row and the full catalogue, then drops down anchored on the tapped button.
            Managers.InvitationSpinnerManager invitationSpinnerManager = new Managers.InvitationSpinnerManager(myBidProjectDetailActivity, locationWithInvitationsList[positionAndButtonArgs.position].invitationDetailKey, locationWithInvitationsList[positionAndButtonArgs.position].invitationStatus.InvitationStatusEnable, invitationAllStatusList, projectId, codeId);
            invitationSpinnerManager.DropDownSpinner(positionAndButtonArgs.button);
        }

        void OpenInvitationInfoDetail(object sender, int position)
        {

            // While searching, the position indexes the filtered invitations, and the search view
            // is collapsed after the detail screen starts.
            if (myBidProjectDetailActivity.searchItem.IsActionViewExpanded)
            {
                InvitationToBidActivity.SetAndStartActivity(myContext, invitationFilterList[position], invitationAllStatusList, codeId, projectId);
                myBidProjectDetailActivity.searchItem.CollapseActionView();
            }
            else
            {
                InvitationToBidActivity.SetAndStartActivity(myContext, invitationList[position], invitationAllStatusList, codeId, projectId);
            }
        }

        /// <summary>
        /// Rebuilds invitationStatusToShow from the full catalogue, keeping, in catalogue order,
        /// only the statuses whose key is in the enabled list. For example, enabled {B} over
        /// catalogue A, B, C gives [B]. A null enabled list leaves the result empty and shows a
        /// toast.
        /// </summary>
        void FilterInvitationDetailsStatus(List<string> myInvitationStatusEnable)
        {
            invitationStatusToShow = new List<InvitationStatus>();

            if (myInvitationStatusEnable != null)
            {
                foreach (InvitationStatus subCategory in invitationAllStatusList)
                {
                    if (myInvitationStatusEnable.Contains(subCategory.invitationStatusKey))
                    {
                        invitationStatusToShow.Add(subCategory);
                    }
                }
            }
            else
            {
                Toast.MakeText(myContext, GeneralString.LabelThereAreNoValuesToShow, ToastLength.Long).Show();
            }
        }

        /*  ==================    Section Event Handlers    ====================\  */

    }//End InvitationListFragment
}
