/*
 * Shows the sub-sets and files inside one plan-room set of a project: the data is fetched on a
 * background thread and shown in a RecyclerView, and an empty-state panel appears when there is
 * nothing to list. StartFragment packs the project and set identifiers into the arguments bundle,
 * and OnCreateView reads them back, wires the views and pull-to-refresh, and calls PopulateSubSet.
 * OnResume and the refresh handler call PopulateSubSet again. The cached planRoomResponse decides
 * whether a fetch happens: PopulateSubSet only calls the server while it is null, so callers clear
 * it first when they want fresh data. DoFilter narrows the last loaded lists by name, and every
 * adapter it builds, like every adapter built after a load, gets its handlers from setOnClickEvent
 * and setOnLongClickEvent, chosen by the host activity's type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using TalriTix.Core;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

namespace TalriTix.Droid
{
    public class BidProjectPlanRoom_SubsetAndFileFragment : Android.Support.V4.App.Fragment
    {
        #region Variables
        public LinearLayoutManager linearLayoutManager;
        bool connectionON;
        RecyclerView myRecyclerView;

        /// <summary>
        /// Host activity passed to the constructor; its exact runtime type decides whether the
        /// bottom sheet is created and which click and long-click handlers are attached.
        /// </summary>
        MasterActivity myContext;

        View rootView, emptyView;
        ScrollView emptyViewScroll;
        TextView textViewEmptyMessage, textViewEmptyIcon;
        SwipeRefreshLayout swipeToRefresh_Fragment, swipeToRefresh_EmptyView;
        /// <summary>
        /// Cached server response shared between the background fetch and the UI callback; null
        /// means the next PopulateSubSet call fetches again.
        /// </summary>
        Response<PlanRoom> planRoomResponse;
        /// <summary>
        /// Unfiltered sets from the last non-null response; DoFilter always filters these, so
        /// clearing the filter can restore the full list without a new fetch.
        /// </summary>
        List<PlanRoomSetsOrSubset> sets;
        List<PlanRoomFiles> files;
        /// <summary>
        /// Results of the last DoFilter call; the adapter built by DoFilter is given these lists.
        /// </summary>
        List<PlanRoomSetsOrSubset> setsFilterList;
        List<PlanRoomFiles> filesFilterList;
        PlanRoom_SubSetsAndFileAdapter planRoom_SubSetsAndFilesAdapter;
        /// <summary>
        /// Static, so one bar is shared by all instances of this fragment; each OnCreateView
        /// replaces it with a bar bound to the new root view.
        /// </summary>
        static MiddleToolBar myLocationBar;
        string projectDetailId, projectDetailName, setName, setId;
        #endregion

        public BidProjectPlanRoom_SubsetAndFileFragment(MasterActivity myActivity)
        {
            this.myContext = myActivity;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainMenu.Instance.CheckLogin(this.Activity);

            // Keys must match the ones written by StartFragment; a missing key yields null here.
            projectDetailId = Arguments.GetString("keyProjectDetailId");
            projectDetailName = Arguments.GetString("keyProjectDetailName");

            setName = Arguments.GetString("KeyPlanRoomItemName");
            setId = Arguments.GetString("KeyPlanRoomItemId");

            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            rootView = inflater.Inflate(Resource.Layout.FragmentLayout_Project_PlanRoom_Subset, container, false);

            //////////////////////////////////////////////////////////////////////////////
            ///Many views
            linearLayoutManager = new LinearLayoutManager(this.Activity);
            myRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.fragmentPlanRoomSubsetScrollView);
            myRecyclerView.SetLayoutManager(linearLayoutManager);

            //////////////////////////////////////////////////////////////////////////////
            //Empty view
            emptyViewScroll = (ScrollView)rootView.FindViewById(Resource.Id.projectDetailPlanRoomSetsMessage_ScrollView);
            // The cast requires the emptyMessageView element in the layout to be a RelativeLayout,
            // otherwise it throws InvalidCastException.
            emptyView = (RelativeLayout)rootView.FindViewById(Resource.Id.emptyMessageView);
            textViewEmptyMessage = (TextView)rootView.FindViewById(Resource.Id.emptyMessageViewMessage);
            textViewEmptyIcon = (TextView)rootView.FindViewById(Resource.Id.emptyMessageViewIcon);
            textViewEmptyIcon.Text = "y";

            textViewEmptyMessage.Text = BidProjectDetailString.LabelPlanRoomEmpty;
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
            textViewEmptyIcon.Text = "y";
            StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

            //////////////////////////////////////////////////////////////////////////////
            //Refresh view
            swipeToRefresh_Fragment = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresh_Fragment);
            swipeToRefresh_EmptyView = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresh_EmptyView);

            // Both entries are the same colour, so the refresh spinner never changes colour while
            // it spins.
            int[] colors = new int[] {
                    this.Resources.GetColor(Resource.Color.appDarkBlue),
                    this.Resources.GetColor(Resource.Color.appDarkBlue)
                };
            swipeToRefresh_Fragment.SetColorSchemeColors(colors);
            // Both refresh layouts share one handler, so pulling either the list or the empty
            // panel triggers the same reload.
            swipeToRefresh_Fragment.Refresh += SwipeToRefreshSubSetFragment_Refresh;
            swipeToRefresh_EmptyView.SetColorSchemeColors(colors);
            swipeToRefresh_EmptyView.Refresh += SwipeToRefreshSubSetFragment_Refresh;

            //////////////////////////////////////////////////////////////////////////////
            //Populate
            planRoomResponse = null;
            PopulateSubSet();

            //////////////////////////////////////////////////////////////////////////////
            // Location Bar with back option

            myLocationBar = new MiddleToolBar(Activity, rootView);
            myLocationBar.ShowLeftArrow();
            myLocationBar.SetClickAndIconForGoToParentSet();
            myLocationBar.SetNavigationBarTextTitleCenter(setName);

            //////////////////////////////////////////////////////////////////////////////
            //Bottom sheet add Set or File
            if (this.myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                var myActivity = (BidProjectDetailActivity)this.myContext;
                var items = new List<PlanRoomBottomSheetItem> { new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Set),
                                                                new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_File)
                };
                // The bottom sheet is stored on the activity, so the activity opens it, not this
                // fragment.
                myActivity.bottomSheetFragmentDialog = new ZALLENEXBottomSheetFragment(myActivity, items);
            }
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Only a BidProjectDetailActivity host clears the cache and resets its search and
            // toolbar; for other hosts PopulateSubSet reuses the cached response if there is one.
            if (Activity.GetType() == typeof(BidProjectDetailActivity))
            {
                planRoomResponse = null;
                ((BidProjectDetailActivity)Activity).searchItem.CollapseActionView();
                ((BidProjectDetailActivity)Activity).SetGeneralToolbar();
            }

            PopulateSubSet();

        }

        public void PopulateSubSet()
        {
            // When there is no network, nothing is fetched and the current screen is left as it
            // is.
            connectionON = UtilitiesHelper.CheckForNetwork(this.Activity);
            if (connectionON)
            {
                // The dialog cannot be dismissed by a touch outside it and is closed only in the
                // UI callback below.
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this.Activity, GeneralString.LabelPleaseWait);
                progressDialog.SetCanceledOnTouchOutside(false);

                // The server call runs on a new thread to keep it off the UI thread; results are
                // handed back through RunOnUiThread.
                new Thread(new ThreadStart(delegate
                {
                    if (planRoomResponse == null)
                        this.planRoomResponse = ProjectDA.GetProjectSubsetsAndFiles(Convert.ToInt32(projectDetailId), Convert.ToInt32(setId));

                    // If the fragment has been detached, Activity is null and the whole callback
                    // is skipped, including the dialog dismissal at its end.
                    Activity?.RunOnUiThread(() =>
                    {
                        if (planRoomResponse != null)
                        {
                            sets = planRoomResponse.ResponseObject.PlanRoomSets;
                            files = planRoomResponse.ResponseObject.PlanRoomFiles;

                            // Only Successful and EmptyResponseException change which views are
                            // visible; every error status only shows a toast and leaves the
                            // previous content on screen.
                            switch (planRoomResponse.Status)
                            {
                                case StatusCode.Successful:
                                    // At least one set or one file is enough to show the list; for
                                    // example 0 sets and 2 files still shows the RecyclerView.
                                    if (sets.Count != 0 || files.Count != 0)
                                    {
                                        swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;
                                        swipeToRefresh_Fragment.Visibility = ViewStates.Visible;

                                        myRecyclerView.Visibility = ViewStates.Visible;
                                        emptyView.Visibility = ViewStates.Gone;
                                        emptyViewScroll.Visibility = ViewStates.Gone;

                                        // A new adapter is created on each load, so the click
                                        // handlers must be attached again right after.
                                        planRoom_SubSetsAndFilesAdapter = new PlanRoom_SubSetsAndFileAdapter(this.Activity, sets, files);
                                        myRecyclerView.SetAdapter(planRoom_SubSetsAndFilesAdapter);

                                        setOnClickEvent();
                                        setOnLongClickEvent();
                                    }
                                    else if(sets.Count == 0 && files.Count == 0)
                                    {
                                        myRecyclerView.Visibility = ViewStates.Gone;
                                        swipeToRefresh_Fragment.Visibility = ViewStates.Gone;
                                        swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;

                                        emptyView.Visibility = ViewStates.Visible;
                                        emptyViewScroll.Visibility = ViewStates.Visible;
                                    }
                                    break;
                                // Handled like a successful empty result: the empty panel and its
                                // own refresh layout are shown.
                                case StatusCode.EmptyResponseException:
                                    myRecyclerView.Visibility = ViewStates.Gone;
                                    emptyView.Visibility = ViewStates.Visible;
                                    emptyViewScroll.Visibility = ViewStates.Visible;

                                    swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;
                                    swipeToRefresh_Fragment.Visibility = ViewStates.Gone;
                                    break;

                                case StatusCode.SerializationError:
                                    Toast.MakeText(this.Activity, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                    break;

                                case StatusCode.NetworkError:
                                    Toast.MakeText(this.Activity, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                    break;

                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(this.Activity, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                    break;

                                case StatusCode.ClientError:
                                    Toast.MakeText(this.Activity, GeneralString.LabelClientError, ToastLength.Long).Show();
                                    break;

                                default:
                                    // Prefers the server's message; if ErrorResponseObject or its
                                    // message is null, the toast shows the status name followed by
                                    // the generic error label.
                                    Toast.MakeText(this.Activity, planRoomResponse.ErrorResponseObject?.message ?? planRoomResponse.Status + GeneralString.LabelError, ToastLength.Long).Show();
                                    break;
                            }
                        }

                        // Runs for every status and also when the response is null, so the
                        // spinners and dialog are cleared whatever the outcome.
                        swipeToRefresh_Fragment.Refreshing = false;
                        swipeToRefresh_EmptyView.Refreshing = false;
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                    } );
                })).Start();
            }
            else
            {
                // Offline: only the refresh spinners are stopped; no message is shown and no
                // progress dialog was opened.
                swipeToRefresh_Fragment.Refreshing = false;
                swipeToRefresh_EmptyView.Refreshing = false;
            }
        }

        /// <summary>
        /// Long-click selection is attached only when the host is BidProjectDetailActivity and the
        /// user may manage the project plan room.
        /// </summary>
        public void setOnLongClickEvent()
        {
            if (this.myContext.GetType() == typeof(BidProjectDetailActivity) && User.Instance.CanManageProjectPlanRoom())
            {
                // Removing before adding keeps exactly one subscription even when this runs more
                // than once on the same adapter.
                planRoom_SubSetsAndFilesAdapter.ItemLongClick -= ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemSelectionAndLongClick;
                planRoom_SubSetsAndFilesAdapter.ItemLongClick += ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemSelectionAndLongClick;
            }
        }

        /// <summary>
        /// Picks the click handler from the host type and, for PlanRoomExplorerActivity, from its
        /// current explorer case; any other case leaves items without a click handler.
        /// </summary>
        public void setOnClickEvent()
        {
            if (this.myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                var myActivity = (BidProjectDetailActivity)this.myContext;
                planRoom_SubSetsAndFilesAdapter.ItemClick -= myActivity.HandlePlanRoomItemClick_OpenSetFolderAndFile;
                planRoom_SubSetsAndFilesAdapter.ItemClick += myActivity.HandlePlanRoomItemClick_OpenSetFolderAndFile;
            }
            else if (this.myContext.GetType() == typeof(PlanRoomExplorerActivity))
            {
                var myActivity = (PlanRoomExplorerActivity)this.myContext;
                // Each explorer case opens items with a different handler: moving a folder or
                // file, adding an existing file to a set, or moving a sub-set or file.
                if (myActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.MoveFolderOrFile)
                {
                    planRoom_SubSetsAndFilesAdapter.ItemClick -= myActivity.HandlePlanRoomItemStandardClick_OpenFolder;
                    planRoom_SubSetsAndFilesAdapter.ItemClick += myActivity.HandlePlanRoomItemStandardClick_OpenFolder;
                }
                else if (myActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.Add_ExistingFile_InSet)
                {
                    planRoom_SubSetsAndFilesAdapter.ItemClick -= myActivity.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
                    planRoom_SubSetsAndFilesAdapter.ItemClick += myActivity.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
                }
                else if (myActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.MoveSubSetOrFile)
                {
                    planRoom_SubSetsAndFilesAdapter.ItemClick -= myActivity.HandlePlanRoomItemStandardClick_OpenSet;
                    planRoom_SubSetsAndFilesAdapter.ItemClick += myActivity.HandlePlanRoomItemStandardClick_OpenSet;
                }
            }
        }


        /// <summary>
        /// Clearing the cache forces a real fetch; the host's search view is collapsed first so a
        /// stale filter is not left over the reloaded list.
        /// </summary>
        public void SwipeToRefreshSubSetFragment_Refresh(object sender, EventArgs e)
        {
            planRoomResponse = null;
            if (Activity.GetType() == typeof(BidProjectDetailActivity))
            {
                ((BidProjectDetailActivity)Activity).searchItem.CollapseActionView();
                ((BidProjectDetailActivity)Activity).SetGeneralToolbar();
            }

            PopulateSubSet();

        }

        /// <summary>
        /// Matching is a case-insensitive substring test on Name, so "plan" matches "Floor Plans".
        /// An empty filter matches every item, and before the first load the lists fall back to
        /// empty, which shows the empty panel.
        /// </summary>
        public void DoFilter(string filter)
        {
            setsFilterList = sets != null ? sets.FindAll(mySet => mySet.Name.ToLower().Contains(filter.ToLower())) : new List<PlanRoomSetsOrSubset>();
            filesFilterList = files != null ? files.FindAll(file => file.Name.ToLower().Contains(filter.ToLower())) : new List<PlanRoomFiles>();

            // Same visibility switch as an empty load, so a filter with no matches looks like an
            // empty set.
            if (setsFilterList.Count == 0 && filesFilterList.Count == 0)
            {
                myRecyclerView.Visibility = ViewStates.Gone;
                emptyView.Visibility = ViewStates.Visible;
                emptyViewScroll.Visibility = ViewStates.Visible;

                swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;
                swipeToRefresh_Fragment.Visibility = ViewStates.Gone;
            }
            else
            {
                swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;
                swipeToRefresh_Fragment.Visibility = ViewStates.Visible;

                myRecyclerView.Visibility = ViewStates.Visible;
                emptyView.Visibility = ViewStates.Gone;
                emptyViewScroll.Visibility = ViewStates.Gone;

                // Filtered lists are new lists, so sets and files are never changed by filtering.
                planRoom_SubSetsAndFilesAdapter = new PlanRoom_SubSetsAndFileAdapter(this.Activity, setsFilterList, filesFilterList);
                myRecyclerView.SetAdapter(planRoom_SubSetsAndFilesAdapter);
                setOnClickEvent();
                setOnLongClickEvent();
            }
        }

        /// <summary>
        /// Builds the arguments bundle read in OnCreateView and swaps this fragment into the main
        /// content frame.
        /// </summary>
        public static void StartFragment(MasterActivity myContext, string myProjectDetailId, string myProjectDetailName, string mySetName, string mySetId)
        {
            Bundle parameters;

            parameters = new Bundle();
            parameters.PutString("keyProjectDetailId", myProjectDetailId);
            parameters.PutString("keyProjectDetailName", myProjectDetailName);
            parameters.PutString("KeyPlanRoomItemName", mySetName);
            parameters.PutString("KeyPlanRoomItemId", mySetId);

            var myActivityFragment = new BidProjectPlanRoom_SubsetAndFileFragment(myContext);
            myActivityFragment.Arguments = parameters;

            // Adding to the back stack lets Back return to the previous plan-room level instead of
            // leaving the activity.
            myContext.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayoutContentMainScene, myActivityFragment).AddToBackStack(null).Commit();
        }


    }

}
