/*
 * Shows the subfolders and files of one plan room folder of a project, loaded from a web service
 * on a background thread. StartFragment packs the project and folder ids into the arguments
 * bundle, and OnCreateView reads them back, builds the list, empty and refresh views, and sets up
 * buttons that depend on the host activity. OnResume and swipe-to-refresh call PopulateSubFolder,
 * which fetches or reuses a cached response, fills the folders and files lists on the UI thread,
 * builds a new adapter and attaches click handlers through SetOnClickEvent and
 * SetOnLongClickEvent. DoFilter narrows those cached lists by a search text. Every host check
 * compares the exact runtime type, so a subclass of a checked activity takes none of these
 * branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using TalriTix.Core;
using Android.Support.V4.App;
using System.Threading;

namespace TalriTix.Droid
{
    public class BidProjectPlanRoom_SubfolderAndFileFragment : Android.Support.V4.App.Fragment
    {
        #region Attributes
        public LinearLayoutManager linearLayoutManager;
        /// <summary>
        /// Result of the most recent network check in PopulateSubFolder; a value of false skips the
        /// fetch entirely.
        /// </summary>
        bool connectionON;

        RecyclerView myRecyclerView;
        MasterActivity myContext;
        View rootView;
        View emptyView;
        ScrollView emptyViewScroll;
        TextView textViewEmptyMessage;
        
        TextView textViewEmptyIcon;

        Android.Support.V4.Widget.SwipeRefreshLayout swipeToRefresh_Fragment;
        Android.Support.V4.Widget.SwipeRefreshLayout swipeToRefresh_EmptyView;

        /// <summary>
        /// Cached service response. A null value makes the next PopulateSubFolder call the web
        /// service. It is cleared by a swipe refresh, by OnResume when BidProjectDetailActivity
        /// hosts the fragment, and at the start of PopulateSubFolder while either spinner is
        /// refreshing.
        /// </summary>
        Response<PlanRoom> planRoomResponse;

        /// <summary>
        /// Full, unfiltered lists from the last successful load; DoFilter always searches these, so
        /// clearing the search brings every item back.
        /// </summary>
        List<PlanRoomFoldersOrSubfolder> folders = new List<PlanRoomFoldersOrSubfolder>();
        /// <summary>
        /// For an AddNewFileOrPhotoActivity host this is never assigned from the response and is
        /// cleared in SetOnClickEvent, so only folders are listed there.
        /// </summary>
        List<PlanRoomFiles> files = new List<PlanRoomFiles>();
        
        /// <summary>
        /// Rebuilt on each DoFilter call and handed to a fresh adapter.
        /// </summary>
        List<PlanRoomFoldersOrSubfolder> foldersFilterList;
        List<PlanRoomFiles> filesFilterList;

        PlanRoom_SubFoldersAndFilesAdapter planRoom_SubFoldersAndFilesAdapter;
        MiddleToolBar myLocationBar;
        
        /// <summary>
        /// Ids arrive as strings and go through Convert.ToInt32 only on the background thread; a
        /// non-numeric id throws a FormatException there, and a null id becomes 0.
        /// </summary>
        string projectDetailId;
        string projectDetailName;
        string folderId;
        string folderName;
        #endregion

        /// <summary>
        /// The host activity is kept here because its exact type decides toolbar buttons, the
        /// bottom sheet and click handlers.
        /// </summary>
        public BidProjectPlanRoom_SubfolderAndFileFragment(MasterActivity myActivity) : base()
        {
            myContext = myActivity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {          
            // These keys must match the ones written in StartFragment, including the differing
            // capitalisation of the "key" and "Key" prefixes.
            projectDetailId = Arguments.GetString("keyProjectDetailId");
            projectDetailName = Arguments.GetString("keyProjectDetailName");
            folderName = Arguments.GetString("KeyPlanRoomItemName");
            folderId = Arguments.GetString("KeyPlanRoomItemId");
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            rootView = inflater.Inflate(Resource.Layout.RecyclerView, container, false);

            //Recycle View -----------------------------------------------------------------------------
            myRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerV);
            linearLayoutManager = new LinearLayoutManager(Activity);
            myRecyclerView.SetLayoutManager(linearLayoutManager);

            //Empty View  --------------------------------------------------------------------------
            emptyViewScroll = rootView.FindViewById<ScrollView>(Resource.Id.emptyScrollView);
            emptyView = rootView.FindViewById<RelativeLayout>(Resource.Id.emptyView);
            textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.emptyText);
            textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.emptyIcon);

            textViewEmptyMessage.Text = BidProjectDetailString.LabelPlanRoomEmpty;
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);

            textViewEmptyIcon.Text = "y";
            StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

            //SwipeToRefresh-----------------------------------------------------------------------------
            swipeToRefresh_Fragment = rootView.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            swipeToRefresh_EmptyView = rootView.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutEmptyView);
            // The same color appears twice, so the refresh spinner does not cycle between colors.
            var myColorArray = new int[]
              {   Resources.GetColor(Resource.Color.app_orange_00),
                  Resources.GetColor(Resource.Color.app_orange_00)
              };
            swipeToRefresh_Fragment.SetColorSchemeColors(myColorArray);
            // Both refresh layouts share one handler, so pulling down on either the list or the
            // empty view reloads the folder.
            swipeToRefresh_Fragment.Refresh += SwipeToRefreshSubFolderFragment_Refresh;
            swipeToRefresh_EmptyView.SetColorSchemeColors(myColorArray);
            swipeToRefresh_EmptyView.Refresh += SwipeToRefreshSubFolderFragment_Refresh;

            //MiddleComponent---------------------------------------------------------
            myLocationBar = new MiddleToolBar(Activity, rootView);

            // The location bar shows the current folder's name and an arrow that goes to the
            // parent folder.
            myLocationBar.ShowLeftArrow();
            myLocationBar.SetClickAndIconForGoToParentFolder();
            myLocationBar.SetNavigationBarTextTitleCenter(folderName);

            //Plus Bottom Sheet Icon Depending on the caller and case---------------------------------------------------------
            if (myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                var localMyContext = (BidProjectDetailActivity)myContext;
                List<PlanRoomBottomSheetItem> plusBottomSheetItemList = new List<PlanRoomBottomSheetItem>();
                plusBottomSheetItemList.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Folder));
                plusBottomSheetItemList.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_File));
                plusBottomSheetItemList.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Photo));
                // Replaces the host's bottom sheet with one that offers adding a folder, a file or
                // a photo.
                localMyContext.bottomSheetFragmentDialog = new ZALLENEXBottomSheetFragment(localMyContext, plusBottomSheetItemList);
            }
            else
            {
                if (myContext.GetType() == typeof(AddNewFileOrPhotoActivity))
                {
                    var myAddNewFileOrPhotoActivity = (AddNewFileOrPhotoActivity)myContext;
                    myContext.ClearLeftAndRightButtons(false, true);
                    // Clicking this right toolbar button starts AddNewFileOrPhotoActivity again,
                    // using the last folder in listOfFoldersForNavigation as the target and
                    // passing along the pending file paths and names.
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), (sender, e) =>
                    {
                        // When exactly one file is pending, the name typed into the edit text is
                        // saved first so that it goes along with the file.
                        if(myAddNewFileOrPhotoActivity.filePathStringList.Count ==1)
                        {
                            myAddNewFileOrPhotoActivity.addPlanRoomItemFragment.UpdateNameFromEditText();                            
                        }
                        AddNewFileOrPhotoActivity.SetAndStart_AddNewFileOrPhotoActivity(Activity,
                            projectDetailId, 
                            projectDetailName,
                            myAddNewFileOrPhotoActivity.listOfFoldersForNavigation.Last(),
                            null, 
                            myAddNewFileOrPhotoActivity.filePathStringList,
                            myAddNewFileOrPhotoActivity.fileNameStringList,
                            myAddNewFileOrPhotoActivity);
                    }, (MasterActivity)Activity));

                }
            }
           

            return rootView;
        }       

        /// <summary>
        /// Loads and shows the folder contents. With a network connection, a progress dialog covers
        /// the work while the fetch runs on a new thread, and every result is then applied on the
        /// UI thread. Without a connection, only the spinners stop and the views keep their current
        /// state.
        /// </summary>
        public void PopulateSubFolder()
        {
            //If refreshing, we assume that we must call web service
            if (swipeToRefresh_Fragment.Refreshing || swipeToRefresh_EmptyView.Refreshing)
            {
                planRoomResponse = null;
            }

            connectionON = UtilitiesHelper.CheckForNetwork(Activity);

            if (connectionON)
            {
                var progressDialog = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);
                progressDialog.SetCanceledOnTouchOutside(false);
                new Thread(new ThreadStart(delegate
                {
                    // A non-null cache skips the call. For example, a second OnResume under a host
                    // other than BidProjectDetailActivity redraws from the response already held.
                    if (planRoomResponse == null)
                    {
                        planRoomResponse = ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey,
                            Convert.ToInt32(projectDetailId), Convert.ToInt32(folderId));
                    }


                    // If the fragment has been detached by the time the fetch returns, Activity is
                    // null and none of this block runs, including dismissing the dialog and
                    // stopping the spinners.
                    Activity?.RunOnUiThread(() =>
                    {
                        if (planRoomResponse != null)
                        {
                            switch (planRoomResponse.Status)
                            {
                                case StatusCode.Successful:
                                    //populate the tree at first level
                                    folders = planRoomResponse.ResponseObject.PlanRoomFolders;

                                    //We don't need the files if its case add file into set.
                                    if (myContext.GetType() != typeof(AddNewFileOrPhotoActivity))
                                    {
                                        files = planRoomResponse.ResponseObject.PlanRoomFiles;
                                    }

                                    // The list shows when either collection has items; both empty
                                    // switches to the empty view and hides the list's refresh
                                    // layout, leaving the empty view's own one to take the next
                                    // pull.
                                    if (folders.Count != 0 || files.Count != 0)
                                    {
                                        //RecyclerView
                                        myRecyclerView.Visibility = ViewStates.Visible;
                                        swipeToRefresh_Fragment.Visibility = ViewStates.Visible;
                                        swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;

                                        //EmptyView
                                        emptyView.Visibility = ViewStates.Gone;
                                        emptyViewScroll.Visibility = ViewStates.Gone;

                                        //Adapter
                                        planRoom_SubFoldersAndFilesAdapter = new PlanRoom_SubFoldersAndFilesAdapter(Activity, folders, files);
                                        myRecyclerView.SetAdapter(planRoom_SubFoldersAndFilesAdapter);
                                        SetOnClickEvent();
                                        SetOnLongClickEvent();
                                    }
                                    else
                                    {
                                        //RecyclerView
                                        myRecyclerView.Visibility = ViewStates.Gone;
                                        swipeToRefresh_Fragment.Visibility = ViewStates.Gone;
                                        swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;

                                        //EmptyView
                                        emptyView.Visibility = ViewStates.Visible;
                                        emptyViewScroll.Visibility = ViewStates.Visible;
                                    }


                                    break;
                                // An empty response from the service is shown the same way as a
                                // folder with no contents.
                                case StatusCode.EmptyResponseException:
                                    //RecyclerView
                                    myRecyclerView.Visibility = ViewStates.Gone;
                                    swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;
                                    swipeToRefresh_Fragment.Visibility = ViewStates.Gone;

                                    //EmptyView
                                    emptyView.Visibility = ViewStates.Visible;
                                    emptyViewScroll.Visibility = ViewStates.Visible;

                                    break;
                                // For the error statuses only a toast is shown; the list or empty
                                // view keeps whatever it was displaying before.
                                case StatusCode.SerializationError:
                                    Toast.MakeText(Activity, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(Activity, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    // A passport key error means the session is no longer
                                    // accepted, so the user is sent to log in again.
                                    LoginActivity.GoToLogin(Activity);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(Activity, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                default:
                                    // Uses the server's message when one came back, and otherwise
                                    // the status name followed by the general error label.
                                    if (planRoomResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(Activity, planRoomResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(Activity, planRoomResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            //RecyclerView
                            myRecyclerView.Visibility = ViewStates.Gone;
                            swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;
                            swipeToRefresh_Fragment.Visibility = ViewStates.Gone;

                            //EmptyView
                            emptyView.Visibility = ViewStates.Visible;
                            emptyViewScroll.Visibility = ViewStates.Visible;
                        }

                        // Reached after every outcome of the fetch, so the dialog closes and both
                        // spinners stop whatever the status was.
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        swipeToRefresh_Fragment.Refreshing = false;
                        swipeToRefresh_EmptyView.Refreshing = false;
                    });
                })).Start();
            }
            else
            {
                swipeToRefresh_Fragment.Refreshing = false;
                swipeToRefresh_EmptyView.Refreshing = false;
            }
        }

        /// <summary>
        /// Attaches the item-click handler that fits the host. Removing each handler before adding
        /// it keeps a single subscription if this runs twice on the same adapter. A
        /// PlanRoomExplorerActivity in any mode other than the two checked here gets no click
        /// handler.
        /// </summary>
        public void SetOnClickEvent()
        {
            if (myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                var localMyContext = (BidProjectDetailActivity)myContext;
                planRoom_SubFoldersAndFilesAdapter.ItemClick -= localMyContext.HandlePlanRoomItemClick_OpenSetFolderAndFile;
                planRoom_SubFoldersAndFilesAdapter.ItemClick += localMyContext.HandlePlanRoomItemClick_OpenSetFolderAndFile;
            }
            else
            {
                if (myContext.GetType() == typeof(AddNewFileOrPhotoActivity))
                {
                    // Emptying both the field and the response's file list means that a cached
                    // response reused later also comes back without files.
                    files.Clear();
                    planRoomResponse.ResponseObject.PlanRoomFiles.Clear();
                    var localMyContext = (AddNewFileOrPhotoActivity)myContext;
                    planRoom_SubFoldersAndFilesAdapter.ItemClick -= localMyContext.HandleItemClick_OpenFolder;
                    planRoom_SubFoldersAndFilesAdapter.ItemClick += localMyContext.HandleItemClick_OpenFolder;
                }
                else
                {
                    if (myContext.GetType() == typeof(PlanRoomExplorerActivity))
                    {
                        var localMyContext = (PlanRoomExplorerActivity)myContext;
                        // In MoveFolderOrFile mode a tap only opens folders, while in
                        // Add_ExistingFile_InSet mode the handler also lets files be selected.
                        if (localMyContext.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.MoveFolderOrFile)
                        {
                            planRoom_SubFoldersAndFilesAdapter.ItemClick -= localMyContext.HandlePlanRoomItemStandardClick_OpenFolder;
                            planRoom_SubFoldersAndFilesAdapter.ItemClick += localMyContext.HandlePlanRoomItemStandardClick_OpenFolder;
                        }
                        else
                        {
                            if (localMyContext.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.Add_ExistingFile_InSet)
                            {
                                planRoom_SubFoldersAndFilesAdapter.ItemClick -= localMyContext.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
                                planRoom_SubFoldersAndFilesAdapter.ItemClick += localMyContext.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Long press is wired only for BidProjectDetailActivity and only when the user can manage
        /// the project plan room; in every other case items ignore long presses.
        /// </summary>
        public void SetOnLongClickEvent()
        {
            if (myContext.GetType() == typeof(BidProjectDetailActivity) && User.Instance.CanManageProjectPlanRoom())
            {
                var localMyContext = (BidProjectDetailActivity)myContext;
                planRoom_SubFoldersAndFilesAdapter.ItemLongClick -= localMyContext.HandlePlanRoomItemSelectionAndLongClick;
                planRoom_SubFoldersAndFilesAdapter.ItemLongClick += localMyContext.HandlePlanRoomItemSelectionAndLongClick;
            }
        }

        /// <summary>
        /// Under BidProjectDetailActivity each resume drops the cache, collapses the search view
        /// and restores the general toolbar, so returning to the screen always refetches and never
        /// shows a stale filter.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (Activity.GetType() == typeof(BidProjectDetailActivity))
            {
                planRoomResponse = null;
                ((BidProjectDetailActivity)Activity).searchItem.CollapseActionView();
                ((BidProjectDetailActivity)Activity).SetGeneralToolbar();
            }

            PopulateSubFolder();

        }

        //SwipeToRefresh------------------------------------------------------------------------
        public void SwipeToRefreshSubFolderFragment_Refresh(object sender, EventArgs e)
        {
            // Always forces a service call, whatever the host, unlike OnResume, which clears the
            // cache only for BidProjectDetailActivity.
            planRoomResponse = null;
            if (Activity.GetType() == typeof(BidProjectDetailActivity))
            {
                ((BidProjectDetailActivity)Activity).searchItem.CollapseActionView();
                ((BidProjectDetailActivity)Activity).SetGeneralToolbar();
            }

            PopulateSubFolder();
        }


        //Searchview------------------------------------------------------------------------
        public void DoFilter(string filter)
        {
            // Matching is a case-insensitive substring test. For example, "plan" matches "Floor
            // Plans", and an empty filter matches every item. A null source list gives an empty
            // result instead of throwing.
            foldersFilterList = folders != null ? folders.FindAll(folder => folder.Name.ToLower().Contains(filter.ToLower())) : new List<PlanRoomFoldersOrSubfolder>();
            filesFilterList = files != null ? files.FindAll(file => file.Name.ToLower().Contains(filter.ToLower())) : new List<PlanRoomFiles>();

            // With no match, the empty view appears and shows the same empty-folder message used
            // for a folder with no contents.
            if (foldersFilterList.Count == 0 && filesFilterList.Count == 0)
            {
                //RecyclerView
                myRecyclerView.Visibility = ViewStates.Gone;
                swipeToRefresh_Fragment.Visibility = ViewStates.Gone;
                swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;

                //EmptyView
                emptyView.Visibility = ViewStates.Visible;
                emptyViewScroll.Visibility = ViewStates.Visible;
            }
            else
            {
                //RecyclerView
                myRecyclerView.Visibility = ViewStates.Visible;
                swipeToRefresh_Fragment.Visibility = ViewStates.Visible;
                swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;

                //EmptyView
                emptyView.Visibility = ViewStates.Gone;
                emptyViewScroll.Visibility = ViewStates.Gone;


                //Adapter
                planRoom_SubFoldersAndFilesAdapter = new PlanRoom_SubFoldersAndFilesAdapter(Activity, foldersFilterList, filesFilterList);
                myRecyclerView.SetAdapter(planRoom_SubFoldersAndFilesAdapter);
                SetOnClickEvent();
                SetOnLongClickEvent();
            }
        }

        #region StartFragment Methods
        /// <summary>
        /// Opens a folder by replacing the main content frame with a new instance of this fragment.
        /// Adding the transaction to the back stack lets Back return to the previous folder's
        /// fragment.
        /// </summary>
        public static void StartFragment(MasterActivity myContext,
            string myProjectDetailId,
            string myProjectDetailName,
            string myFolderName,
            string myFolderId)
        {
            //Send parameters
            Bundle bundle = new Bundle();
            // These keys are read back in OnCreateView, so any rename has to be made in both
            // places.
            bundle.PutString("KeyPlanRoomItemId", myFolderId);
            bundle.PutString("KeyPlanRoomItemName", myFolderName);
            bundle.PutString("keyProjectDetailId", myProjectDetailId);
            bundle.PutString("keyProjectDetailName", myProjectDetailName);

            BidProjectPlanRoom_SubfolderAndFileFragment bidProjectPlanRoom_SubfolderAndFileFragment = new BidProjectPlanRoom_SubfolderAndFileFragment(myContext);
            bidProjectPlanRoom_SubfolderAndFileFragment.Arguments = bundle;
            myContext.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayoutContentMainScene, bidProjectPlanRoom_SubfolderAndFileFragment).AddToBackStack(null).Commit();
        }
        #endregion
    }
}
