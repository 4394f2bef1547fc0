/*
 * Runs the bid project screen as a view pager with three tabs: info, plan room and codes. The plan
 * room and codes tabs swap their fragment in place as the user goes deeper, while one toolbar,
 * search box and floating button follow the current tab. Inside the plan room, the path is kept as
 * two stacks, one of sets and one of folders, and myPlanRoomCurrentCase says which stack the back
 * button pops. A long click makes an item's adapter the selection adapter and turns the toolbar
 * into a selection bar; SetGeneralToolbar undoes both. Network calls run on a new thread and
 * report back on the UI thread through IsSuccessful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.ViewModels.Global;
using SearchView = Android.Support.V7.Widget.SearchView;
using V4 = Android.Support.V4.App;

namespace TalriTix.Droid
{
    /// <summary>
    /// A bid project in three tabs: its info; its plan room, browsed in place (long clicks select items to move, add to a set
    /// or edit; the floating button adds sets, folders, files and photos); its codes with the locations invited for each
    /// (the floating button sends invitations).
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class BidProjectDetailActivity : MasterActivity, ViewPager.IOnPageChangeListener
    {
        public enum PlanRoomCases { Root, Set, Folder }

        /// <summary>
        /// Set in OnCreate, and cleared in OnDestroy only if it still refers to this instance, so
        /// an instance created later is not erased when an older one is destroyed.
        /// </summary>
        internal static BidProjectDetailActivity self;
        public string projectDetailId, projectDetailName;
        public RootProjectDetail projectDetail;
        public Response<List<Code>, Code> codesByProjectIdResponse;
        public IMenuItem searchItem;
        public SearchView searchView;
        public BidProjectViewPagerTabsAdapter myBidProject_PagerAdapter;
        public ZALLENEXBottomSheetFragment bottomSheetFragmentDialog;
        /// <summary>
        /// Set on a tap on a file just before FileDetailActivity starts with only this activity as
        /// its argument.
        /// </summary>
        public PlanRoomFiles touchedFileItem;
        /// <summary>
        /// Navigation stacks: the last entry is the set or folder on show, and an empty list means
        /// the root. A tap pushes an entry and back pops one.
        /// </summary>
        public List<PlanRoomSetsOrSubset> listOfSetsForNavigation = new List<PlanRoomSetsOrSubset>();
        public List<PlanRoomFoldersOrSubfolder> listOfFoldersForNavigation = new List<PlanRoomFoldersOrSubfolder>();
        public PlanRoomCases myPlanRoomCurrentCase;
        /// <summary>
        /// The adapter whose items are being selected, or null while the normal toolbar is on show.
        /// Only one adapter holds a selection at a time.
        /// </summary>
        PlanRoomAdapter selectionAdapter;
        ViewPager viewPager;
        TabLayout tabLayout;
        /// <summary>
        /// Decides whether back opens the dashboard when this screen is the only activity in its
        /// task.
        /// </summary>
        bool fromSubscription;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            self = this;
            projectDetailId = Intent.GetStringExtra("keyProjectDetailId");
            projectDetailName = Intent.GetStringExtra("keyProjectDetailName");
            fromSubscription = Intent.GetBooleanExtra("keyProjectFromSubscription", false);
            // Also stored in the global values, replacing any project stored there before.
            ZALLENEXGlobal.ProjectId = projectDetailId;
            ZALLENEXGlobal.ProjectName = projectDetailName;

            contentFrame.AddView(LayoutInflater.Inflate(Resource.Layout.BidProjectDetail, null));
            viewPager = FindViewById<ViewPager>(Resource.Id.viewPagerBidProjectDetail);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayoutBidProjectDetail);
            myBidProject_PagerAdapter = new BidProjectViewPagerTabsAdapter(this, SupportFragmentManager) { projectDetailId = projectDetailId };
            viewPager.Adapter = myBidProject_PagerAdapter;
            viewPager.AddOnPageChangeListener(this);
            SetupCustomTabWithIconsAndText();
            fabInMaster.Click += HandleFabClick;
            SetGeneralToolbar();
            // The starting tab comes from the intent; when absent, it is 0, the info tab.
            viewPager.CurrentItem = Intent.GetIntExtra("keyProjectDetailTab", 0);
            // Called directly because OnPageSelected does not fire when the starting page is
            // already the current one.
            ShowFabOfTab(viewPager.CurrentItem);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (self == this)
            {
                self = null;
            }
        }

        /// <summary>
        /// Opens the screen for a project on the given tab, or on the info tab when tab is null,
        /// and marks the side menu as closed first.
        /// </summary>
        public static void SetAndStartActivity(Activity context, string projectKey, string projectTitle, bool fromSubscription, int? tab)
        {
            MainMenu.Instance.menuOpen = false;
            Bundle bundle = new Bundle();
            bundle.PutString("keyProjectDetailId", projectKey);
            bundle.PutString("keyProjectDetailName", projectTitle);
            bundle.PutBoolean("keyProjectFromSubscription", fromSubscription);
            bundle.PutInt("keyProjectDetailTab", tab ?? 0);
            Intent intent = new Intent(context, typeof(BidProjectDetailActivity));
            intent.PutExtras(bundle);
            context.StartActivity(intent);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_talritix, menu);
            searchItem = menu.FindItem(Resource.Id.action_main_activity_search);
            searchItem.SetTitle(GeneralString.LabelSearch);
            // Hidden on the info tab and shown on the plan room and codes tabs. OnPageSelected
            // keeps this in step later, using ?. because the menu may not be built yet.
            searchItem.SetVisible(viewPager.CurrentItem != 0);
            searchView = (SearchView)searchItem.ActionView;
            searchView.QueryHint = GeneralString.LabelSearch;
            UtilitiesHelper.CustomizeFilterView(searchView);
            // Every change of the query text filters the fragment on show in the current tab.
            searchView.QueryTextChange += (sender, e) => DoFilter(e.NewText);
            return base.OnCreateOptionsMenu(menu);
        }

        void DoFilter(string text)
        {
            // Tab 1 filters the plan room fragment, and any other tab filters the codes fragment.
            // A fragment of a type not listed, or a null one, is skipped.
            switch (viewPager.CurrentItem == 1 ? myBidProject_PagerAdapter.fragmentPlanroom : myBidProject_PagerAdapter.fragmentCodes)
            {
                case BidProjectPlanRoom_SetsAndFoldersAndFilesFragment root:
                    root.DoFilter(text);
                    break;
                case BidProjectPlanRoom_SubfolderAndFileFragment folder:
                    folder.DoFilter(text);
                    break;
                case BidProjectPlanRoom_SubsetAndFileFragment set:
                    set.DoFilter(text);
                    break;
                case CodeListFragment codes:
                    codes.DoFilter(text);
                    break;
                case InvitationListFragment invitations:
                    invitations.DoFilter(text);
                    break;
            }
        }

        /// <summary>
        /// Back undoes the innermost state first: the open side menu, then a selection, then one
        /// set or folder level in the plan room, then the invitations list on the codes tab. Only
        /// after all of those does it leave the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (MainMenu.Instance.menuOpen)
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
            else if (selectionAdapter != null)
            {
                SetGeneralToolbar();
            }
            else if (viewPager.CurrentItem == 1 && myPlanRoomCurrentCase == PlanRoomCases.Set)
            {
                // Pops one level of the stack that matches the current case; the other stack is
                // not touched.
                ShowParentSetOrRoot();
            }
            else if (viewPager.CurrentItem == 1 && myPlanRoomCurrentCase == PlanRoomCases.Folder)
            {
                ShowParentFolderOrRoot();
            }
            else if (viewPager.CurrentItem == 2 && myBidProject_PagerAdapter.fragmentCodes is InvitationListFragment)
            {
                myBidProject_PagerAdapter.onSwitchToNextFragmentInCodes(new CodeListFragment());
            }
            else if (fromSubscription && IsTaskRoot)
            {
                Finish();
                DashboardActivity.SetAndStartActivity(this);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public V4.Fragment GetNewInstanceOfBidProjectInfoFragment()
        {
            return NewFragment(new BidProjectInfoFragment(), null, null);
        }

        public V4.Fragment GetNewInstanceOfCodeFragment()
        {
            return NewFragment(new CodeListFragment(), "keyCodeAction", "keyCodeById");
        }

        public V4.Fragment ShowCompanyLocationsByCodeAndByProject(string codeName, string codeId)
        {
            // Bundle keys are case-sensitive, so the invitation list must read "KeyCodeName" with
            // its capital K, while the code id goes under "keyCodeId".
            V4.Fragment fragment = NewFragment(new InvitationListFragment(), "KeyCodeName", codeName);
            fragment.Arguments.PutString("keyCodeId", codeId);
            return fragment;
        }

        V4.Fragment NewFragment(V4.Fragment fragment, string key, string value)
        {
            // Replaces any arguments the fragment had. Every page gets the project id and name,
            // and the extra key-value pair is added only when a key is given.
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutString("keyProjectDetailId", projectDetailId);
            fragment.Arguments.PutString("keyProjectDetailName", projectDetailName);
            if (key != null)
            {
                fragment.Arguments.PutString(key, value);
            }
            return fragment;
        }

        // Links the tabs to the pages again, as the pages of the plan room and the codes change, and gives them their text again.
        public void SetupCustomTabWithIconsAndText()
        {
            // The tab text must be set after this call, because SetupWithViewPager recreates the
            // tabs from the adapter's page titles. GetTabAt expects at least three pages.
            tabLayout.SetupWithViewPager(viewPager);
            tabLayout.GetTabAt(0).SetText(BidProjectDetailString.LabelTabInfo);
            tabLayout.GetTabAt(1).SetText(BidProjectDetailString.LabelTabPlanRoom);
            tabLayout.GetTabAt(2).SetText(BidProjectDetailString.LabelTabCodes);
        }

        public void OnPageSelected(int position)
        {
            // Collapses the search box of the page being left, then shows search only away from
            // the info tab.
            searchItem?.CollapseActionView();
            searchItem?.SetVisible(position != 0);
            // Changing page drops any plan room selection and restores the normal toolbar.
            if (selectionAdapter != null)
            {
                SetGeneralToolbar();
            }
            ShowFabOfTab(position);
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        void ShowFabOfTab(int position)
        {
            // && binds tighter than ||, so the button shows on the codes tab always, on the plan
            // room tab only for users granted the plan room rule, and never on the info tab.
            if (position == 2 || position == 1 && User.Instance.CanManageProjectPlanRoom())
            {
                fabInMaster.Show();
            }
            else
            {
                fabInMaster.Hide();
            }
        }

        void HandleFabClick(object sender, EventArgs e)
        {
            // On the codes tab it opens invitation creation. On the other tabs it opens the bottom
            // sheet, and does nothing while bottomSheetFragmentDialog is null.
            if (viewPager.CurrentItem == 2)
            {
                InvitationCreationActivity.SetAndStartActivity(this, projectDetailId);
            }
            else
            {
                bottomSheetFragmentDialog?.Show(SupportFragmentManager, "planRoomBottomSheet");
            }
        }

        public void SetGeneralToolbar()
        {
            // Deselects before dropping the adapter so that no item stays marked. It then rebuilds
            // the toolbar with the project name and a back button.
            selectionAdapter?.DeselectAll();
            selectionAdapter = null;
            ClearMasterToolbar();
            TitleIcon = "@";
            ZALLENEXTitle = projectDetailName;
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
        }

        public void HandlePlanRoomItemClick_OpenSetFolderAndFile(object sender, int position)
        {
            var adapter = (PlanRoomAdapter)sender;
            // While this adapter holds a selection, a tap toggles the item like a long click
            // instead of opening it.
            if (adapter == selectionAdapter)
            {
                HandlePlanRoomItemSelectionAndLongClick(sender, position);
                return;
            }
            // A set is checked before a folder; when neither is returned, the tap is taken as a
            // file.
            adapter.GetItem(position, out var folder, out var set, out var file);
            if (set != null)
            {
                // Pushed before the level is shown, so back can pop to the parent. The key is
                // passed on as text.
                listOfSetsForNavigation.Add(set);
                ShowPlanRoom(PlanRoomCases.Set, set.Name, set.SetKey.ToString());
            }
            else if (folder != null)
            {
                listOfFoldersForNavigation.Add(folder);
                ShowPlanRoom(PlanRoomCases.Folder, folder.Name, folder.FolderKey.ToString());
            }
            else
            {
                touchedFileItem = file;
                FileDetailActivity.SetAndStartActivity(this);
            }
        }

        public void ShowParentSetOrRoot()
        {
            // Must be called only while a set is on show, since RemoveAt throws on an empty list.
            // With stack [A, B], B is removed and A is shown; with [A], the root is shown with a
            // null name and key.
            listOfSetsForNavigation.RemoveAt(listOfSetsForNavigation.Count - 1);
            PlanRoomSetsOrSubset parent = listOfSetsForNavigation.LastOrDefault();
            ShowPlanRoom(parent == null ? PlanRoomCases.Root : PlanRoomCases.Set, parent?.Name, parent?.SetKey.ToString());
        }

        public void ShowParentFolderOrRoot()
        {
            listOfFoldersForNavigation.RemoveAt(listOfFoldersForNavigation.Count - 1);
            PlanRoomFoldersOrSubfolder parent = listOfFoldersForNavigation.LastOrDefault();
            ShowPlanRoom(parent == null ? PlanRoomCases.Root : PlanRoomCases.Folder, parent?.Name, parent?.FolderKey.ToString());
        }

        void ShowPlanRoom(PlanRoomCases level, string name, string key)
        {
            searchItem?.CollapseActionView();
            myPlanRoomCurrentCase = level;
            // Replaces the plan room page with a fragment for the level. The root fragment gets
            // the null name and key passed in from the pop.
            V4.Fragment page = level == PlanRoomCases.Set ? new BidProjectPlanRoom_SubsetAndFileFragment(this)
                : level == PlanRoomCases.Folder ? new BidProjectPlanRoom_SubfolderAndFileFragment(this) : new BidProjectPlanRoom_SetsAndFoldersAndFilesFragment(this);
            myBidProject_PagerAdapter.onSwitchToNextFragmentInPlanroom(page, projectDetailId, name, key);
        }

        public void SwipeToRefresh__AccordingToOpenFragment()
        {
            // Refreshes whichever plan room level is open; any other fragment type is skipped.
            switch (myBidProject_PagerAdapter.fragmentPlanroom)
            {
                case BidProjectPlanRoom_SetsAndFoldersAndFilesFragment root:
                    root.SwipeToRefreshPlanRoom_Refresh(this, EventArgs.Empty);
                    break;
                case BidProjectPlanRoom_SubfolderAndFileFragment folder:
                    folder.SwipeToRefreshSubFolderFragment_Refresh(this, EventArgs.Empty);
                    break;
                case BidProjectPlanRoom_SubsetAndFileFragment set:
                    set.SwipeToRefreshSubSetFragment_Refresh(this, EventArgs.Empty);
                    break;
            }
        }

        // A long click selects an item or lets it go; the toolbar then offers what fits the selection.
        public void HandlePlanRoomItemSelectionAndLongClick(object sender, int position)
        {
            var adapter = (PlanRoomAdapter)sender;
            // A long click in a different adapter starts a new selection, and the old one is
            // cleared first.
            if (adapter != selectionAdapter)
            {
                SetGeneralToolbar();
                selectionAdapter = adapter;
            }
            adapter.ChangeItemSelectStatus(position);
            List<PlanRoomFoldersOrSubfolder> folders = adapter.GetSelectedFolders();
            List<PlanRoomSetsOrSubset> sets = adapter.GetSelectedSets();
            List<PlanRoomFiles> files = adapter.GetSelectedFiles();
            int count = folders.Count + sets.Count + files.Count;
            // Deselecting the last item returns to the normal toolbar.
            if (count == 0)
            {
                SetGeneralToolbar();
                return;
            }
            ClearMasterToolbar();
            ZALLENEXTitle = count + " " + GeneralString.LabelSelected;
            LeftButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconTimes), delegate { SetGeneralToolbar(); }, this));
            // The button that moves files and folders appears only when no sets are selected, and
            // the set button only when no folders are selected. So a selection mixing sets and
            // folders gets neither button.
            if (sets.Count == 0)
            {
                RightButtons.Add(new NavigationBarButton('D', delegate
                {
                    PlanRoomExplorerActivity.SetAndStartActivity_CaseMoveFolderOrFile(this, projectDetailId, projectDetailName, files, folders);
                }, this));
            }
            if (folders.Count == 0)
            {
                RightButtons.Add(new NavigationBarButton('\ue03d', delegate
                {
                    PlanRoomExplorerActivity.SetAndStartActivity_CaseMoveSubSetOrFile(this, projectDetailId, projectDetailName, files, sets);
                }, this));
            }
            // Editing is offered only when exactly one item is selected and it is a file.
            if (count == 1 && files.Count == 1)
            {
                RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconEdit), delegate { EditFile(files[0]); }, this));
            }
        }

        void EditFile(PlanRoomFiles file)
        {
            // Stops when CheckForNetwork returns false, before any dialog opens.
            if (!UtilitiesHelper.CheckForNetwork(this))
            {
                return;
            }
            ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
            // The request runs on a new thread. Its result goes back to the UI thread, where the
            // progress dialog is dismissed whatever the outcome.
            new Thread(new ThreadStart(delegate
            {
                Response<ProjectFiles> response = ProjectDA.GetProjectFileByKey(projectDetailId, file.FileKey.ToString());
                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    if (IsSuccessful(response))
                    {
                        // Edits the file record fetched just now, not the row from the list.
                        FileDetailActivity.EditFileInfo(this, projectDetailId, projectDetailName, response.ResponseObject);
                    }
                });
            })).Start();
        }

        public void HandlePlanRoomBottomSheetItemClick(PlanRoomBottomSheetItem.rowTypeOptions rowType)
        {
            // The sheet is dismissed before any action starts.
            bottomSheetFragmentDialog.Dismiss();
            switch (rowType)
            {
                case PlanRoomBottomSheetItem.rowTypeOptions.Add_Set:
                case PlanRoomBottomSheetItem.rowTypeOptions.Add_Folder:
                    // Sets and folders share one naming dialog; isSet picks its label and, on
                    // save, the request that is sent.
                    bool isSet = rowType == PlanRoomBottomSheetItem.rowTypeOptions.Add_Set;
                    AlertDialog dialog = CustomDialog.ShowDialogForRenameOrCreate_FolderOrSet(this, isSet ? BidProjectDetailString.LabelSet : BidProjectDetailString.LabelFolder, string.Empty, out EditText editTextName, out Button buttonSave);
                    // Saving does not close the dialog by itself: CreateFolderOrSet dismisses it
                    // only after the name and the network check pass, so the user can correct the
                    // name.
                    buttonSave.Click += delegate { CreateFolderOrSet(isSet, editTextName.Text.Trim(), dialog); };
                    break;
                // Inside a set, adding a file picks an existing plan room file for the set on top
                // of the stack. This guarded case must come before the plain Add_File case.
                case PlanRoomBottomSheetItem.rowTypeOptions.Add_File when myPlanRoomCurrentCase == PlanRoomCases.Set:
                    PlanRoomExplorerActivity.SetAndStartActivity_CaseAddExistingFile(this, listOfSetsForNavigation.Last().SetKey.ToString());
                    break;
                case PlanRoomBottomSheetItem.rowTypeOptions.Add_File:
                    // Anywhere else it opens the system file picker. The row type serves as the
                    // request code, and OnActivityResult handles files and photos alike.
                    StartActivityForResult(new Intent("android.intent.action.GET_CONTENT").SetType("*/*"), (int)rowType);
                    break;
                case PlanRoomBottomSheetItem.rowTypeOptions.Add_Photo:
                    StartActivityForResult(new Intent("android.intent.action.PICK", MediaStore.Images.Media.ExternalContentUri), (int)rowType);
                    break;
            }
        }

        void CreateFolderOrSet(bool isSet, string name, AlertDialog dialog)
        {
            // An empty name gets its own message; any other name that fails validation gets the
            // general one.
            if (!PlanRoom.ValidateFileOrFolderName(name))
            {
                CustomDialog.ShowAlertDialog(this, name == string.Empty ? BidProjectDetailString.LabelEmptyName : BidProjectDetailString.LabelValidateName, GeneralString.LabelError).Show();
                return;
            }
            if (!UtilitiesHelper.CheckForNetwork(this))
            {
                return;
            }
            dialog.Dismiss();
            // The parent is the set or folder on top of its stack, or 0 at the root. For example,
            // inside folder 42 a new folder gets the parent "42".
            string parentKey = isSet ? (listOfSetsForNavigation.LastOrDefault()?.SetKey ?? 0).ToString() : (listOfFoldersForNavigation.LastOrDefault()?.FolderKey ?? 0).ToString();
            ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(delegate
            {
                // The new name is sent as a one-item list.
                Response<PlanRoom> response = isSet ? ProjectDA.PostProjectPlanRoomSet(projectDetailId, new List<string> { name }, parentKey) : ProjectDA.PostProjectPlanRoomFolder(projectDetailId, new List<string> { name }, parentKey);
                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    if (IsSuccessful(response))
                    {
                        // Reloads the open plan room level so the new set or folder appears.
                        SwipeToRefresh__AccordingToOpenFragment();
                    }
                });
            })).Start();
        }

        // The picked file or photo goes to the upload screen, bound for the open folder or the root.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled picker, or a result without a URI, does nothing.
            if (resultCode == Result.Ok && data?.Data != null)
            {
                AddNewFileOrPhotoActivity.SetAndStart_AddNewFileOrPhotoActivity(this, projectDetailId, projectDetailName, listOfFoldersForNavigation.LastOrDefault(), new[] { data.Data }, null, null, null);
            }
        }

        bool IsSuccessful(Response response)
        {
            // Only Successful returns true; every other status shows a toast and returns false. A
            // passport key error also sends the user to login, and Informational is reported as a
            // network error.
            switch (response.Status)
            {
                case StatusCode.Successful:
                    return true;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(this, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(this);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(this, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                case StatusCode.Informational:
                case StatusCode.NetworkError:
                    Toast.MakeText(this, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                default:
                    // + binds tighter than ??, so without a server message the toast reads the
                    // status name followed by the error label, for example ServerError then
                    // LabelError.
                    Toast.MakeText(this, response.ErrorResponseObject?.message ?? response.Status + GeneralString.LabelError, ToastLength.Long).Show();
                    break;
            }
            return false;
        }
    }
}
