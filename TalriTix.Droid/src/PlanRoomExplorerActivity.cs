/*
 * Lets the user browse one project's plan room, made of sets, folders and files, either to pick
 * where selected items should be moved or to pick existing files to add to a set. A static
 * launcher serializes the case, the project ids and any selected items as JSON strings into Intent
 * extras, and OnCreate reads them back. Adapter click handlers push each opened set or folder onto
 * a navigation list, open the matching child fragment and rebuild the toolbar so the confirm
 * button follows the current state. Confirm runs a ProjectDA call on a background thread, then on
 * the UI thread refreshes the detail activity held in a static field, finishes and lists any items
 * that failed.
 */
using Android.App;
using Android.Support.V7.Widget;
using Android.OS;
using Android.Content.PM;
using TalriTix.Core;
using System.Collections.Generic;
using System.Linq;
using XamSvg;
using Newtonsoft.Json;
using System.Threading;
using Android.Content;

namespace TalriTix.Droid
{

    /// <summary>
    /// Because orientation and screen-size changes are handled here, rotating the device does not
    /// recreate the activity, so navigation lists and selections kept in fields survive rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class PlanRoomExplorerActivity : MasterActivity
    {

        //folder = only folders and files
        //with subset = only sets and files

        internal enum PlanRoomExplorerCases
        {
            /// <summary>
            /// The case picks the toolbar title, icon and confirm action. With no case extra the
            /// field keeps the enum default, MoveSubSetOrFile, the value 0.
            /// </summary>
            MoveSubSetOrFile, MoveFolderOrFile, Add_ExistingFile_InSet
        }

        internal MasterActivity myMasterActivityContext;
        /// <summary>
        /// Static so it outlives this activity: the confirm methods refresh it and show the failure
        /// dialog on it after Finish. It keeps whatever the last launcher stored, and may be null.
        /// </summary>
        internal static BidProjectDetailActivity bidProjectDetailActivity;

        /// <summary>
        /// Adapter that raised the last click; file toggling casts it to PlanRoomAdapter to flip
        /// the row's selected look.
        /// </summary>
        internal Android.Support.V7.Widget.RecyclerView.Adapter currentPlanRoomAdapter;


        /// <summary>
        /// Navigation trails in opening order; ConfirmMove takes the last entry as the destination,
        /// so the most recently opened set or folder wins.
        /// </summary>
        internal List<PlanRoomFoldersOrSubfolder> listOfFoldersForNavigation = new List<PlanRoomFoldersOrSubfolder>();
        internal List<PlanRoomSetsOrSubset> listOfSetsForNavigation = new List<PlanRoomSetsOrSubset>();

        /// <summary>
        /// Files toggled on in the Add_ExistingFile_InSet case; ConfirmAddFileToSet sends exactly
        /// this list.
        /// </summary>
        internal List<PlanRoomFiles> myFilesToAdd = new List<PlanRoomFiles>();

        /// <summary>
        /// The three move lists come from Intent JSON and stay empty when their extra is absent, so
        /// the Count checks in SetGeneralToolbar are safe.
        /// </summary>
        internal List<PlanRoomSetsOrSubset> mySetsToMove = new List<PlanRoomSetsOrSubset>();
        internal List<PlanRoomFoldersOrSubfolder> myFoldersToMove = new List<PlanRoomFoldersOrSubfolder>();
        internal List<PlanRoomFiles> myFilesToMove = new List<PlanRoomFiles>();


        /// <summary>
        /// Out targets of the adapter lookups, reused across clicks; each handler reads them right
        /// after the lookup.
        /// </summary>
        internal PlanRoomSetsOrSubset selectedSet;
        internal PlanRoomFoldersOrSubfolder selectedFolder;
        internal PlanRoomFiles selectedFile;

        public BidProjectDetailActivity.PlanRoomCases myPlanRoomCurrentCase;

        internal string projectDetailId;
        internal string projectDetailName;
        internal PlanRoomExplorerCases myCurrentPlanRoomExplorerCases;
        /// <summary>
        /// Destination set key for adding existing files; only the add-file launcher puts this
        /// extra, so it is null in the move cases.
        /// </summary>
        internal string mySetKeyDestination;


        /// <summary>
        /// Closes the whole explorer, not one fragment level, so backing out of a nested folder
        /// leaves without moving anything.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps the side drawer shut while this picker is open.
            sceneView.SetDrawerLockMode(Android.Support.V4.Widget.DrawerLayout.LockModeLockedClosed);

            myMasterActivityContext = this;
            // Both ids are passed on to every fragment this activity starts.
            projectDetailId = this.Intent.GetStringExtra("keyProjectDetailId");
            projectDetailName = this.Intent.GetStringExtra("keyProjectDetailName");

            UtilitiesHelper.HideFab(this, null);

            //Seteaza Cazul Activitatii
            if (this.Intent.GetStringExtra("KeyPlanRoomExplorerCases") != null)
                myCurrentPlanRoomExplorerCases = (PlanRoomExplorerCases)JsonConvert.DeserializeObject(this.Intent.GetStringExtra("KeyPlanRoomExplorerCases"), typeof(PlanRoomExplorerCases));

            //Ia folderele de mutat
            if (this.Intent.GetStringExtra("keySelectedFolders") != null)
                myFoldersToMove = (List<PlanRoomFoldersOrSubfolder>)JsonConvert.DeserializeObject(this.Intent.GetStringExtra("keySelectedFolders"), typeof(List<PlanRoomFoldersOrSubfolder>));


            //Ia fisierele de mutat
            if (this.Intent.GetStringExtra("keySelectedFiles") != null)
                myFilesToMove = (List<PlanRoomFiles>)JsonConvert.DeserializeObject(this.Intent.GetStringExtra("keySelectedFiles"), typeof(List<PlanRoomFiles>));


            //Ia setul de mutat
            if (this.Intent.GetStringExtra("KeySelectedSets") != null)
                mySetsToMove = (List<PlanRoomSetsOrSubset>)JsonConvert.DeserializeObject(this.Intent.GetStringExtra("KeySelectedSets"), typeof(List<PlanRoomSetsOrSubset>));

            //Ia targetKeyItemId
            mySetKeyDestination = this.Intent.GetStringExtra("KeyPlanRoomItemId");

            // Built before any set or folder is opened, so in MoveSubSetOrFile the confirm button
            // starts hidden.
            SetGeneralToolbar();

            // Opens the root listing; deeper levels are opened by the click handlers below.
            BidProjectPlanRoom_SetsAndFoldersAndFilesFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName);
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch after each state change so the confirm button appears
        /// only when its case's condition holds.
        /// </summary>
        public void SetGeneralToolbar()
        {
            ClearMasterToolbar();

            //Set Title and other buttons
            if (myCurrentPlanRoomExplorerCases == PlanRoomExplorerCases.MoveFolderOrFile)
            {
                this.ZALLENEXTitle = BidProjectDetailString.LabelMoveToPlanRoom;
                this.TitleIcon = "\uE06A";

                // Folder moves may target the root: with one file selected the button is shown
                // even before a folder is opened, and ConfirmMove then uses key "0".
                if ((myFilesToMove.Count > 0 || myFoldersToMove.Count > 0))
                    RightButtons.Add(new NavigationBarButton(System.Convert.ToChar("\uE044"), ConfirmMove, myMasterActivityContext));
            }
            else if (myCurrentPlanRoomExplorerCases == PlanRoomExplorerCases.MoveSubSetOrFile)
            {
                this.ZALLENEXTitle = BidProjectDetailString.LabelMoveToSet;
                this.TitleIcon = "\uE06A";

                // Set moves need a set opened: two selected files at the root give no button, but
                // after opening one set the count is 1 and it appears.
                if ((myFilesToMove.Count > 0 || mySetsToMove.Count > 0) && listOfSetsForNavigation.Count > 0)
                    RightButtons.Add(new NavigationBarButton(System.Convert.ToChar("\uE044"), ConfirmMove, myMasterActivityContext));
            }
            else if (myCurrentPlanRoomExplorerCases == PlanRoomExplorerCases.Add_ExistingFile_InSet)
            {
                this.ZALLENEXTitle = BidProjectDetailString.LabelSelectFiles;
                this.TitleIcon = "\uE03D";

                // The add action is offered only while at least one file is toggled on; untoggling
                // the last one removes it on the next rebuild.
                if (myFilesToAdd.Count > 0)
                    RightButtons.Add(new NavigationBarButton(System.Convert.ToChar("\uE044"), ConfirmAddFileToSet, myMasterActivityContext));
            }
            // The left button goes through OnBackPressed, so it also finishes the activity.
            LeftButtons.Add(new NavigationBarButton(System.Convert.ToChar("m"), (sender, args) =>
            {
                myMasterActivityContext.OnBackPressed();
            }, myMasterActivityContext));
        }

        /// <summary>
        /// Click handler for the add-files case: a folder opens one level deeper and a file toggles
        /// its selection. Adapter types are compared exactly, so a subclass of either adapter
        /// matches neither branch.
        /// </summary>
        public void HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles(object sender, int position)
        {
            currentPlanRoomAdapter = (Android.Support.V7.Widget.RecyclerView.Adapter)sender;

            if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SetsAndFoldersAndFilesAdapter))
            {
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderOrFileSelected(position, out selectedFolder, out selectedFile);
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubFoldersAndFilesAdapter))
            {
                ((PlanRoom_SubFoldersAndFilesAdapter)currentPlanRoomAdapter).GetPlanRoomItemSelected(position, out selectedFolder, out selectedFile);
            }

            if (selectedFolder != null)
            {
                listOfFoldersForNavigation.Add(selectedFolder);
                BidProjectPlanRoom_SubfolderAndFileFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName, selectedFolder.Name, selectedFolder.FolderKey.ToString());
            }

            if (selectedFile != null)
            {
                // When the list already holds the file, by the type's equality, a second click
                // removes it; the row's status is flipped at the same position to match.
                if (!myFilesToAdd.Contains(selectedFile))
                    myFilesToAdd.Add(selectedFile);
                else
                    myFilesToAdd.Remove(selectedFile);
                ((PlanRoomAdapter)currentPlanRoomAdapter).ChangeItemSelectStatus(position);
            }
            // Rebuilt so the confirm button tracks whether myFilesToAdd is empty.
            SetGeneralToolbar();
        }

        /// <summary>
        /// Sends myFilesToAdd to the set chosen at launch; nothing is sent unless the network check
        /// passes.
        /// </summary>
        public void ConfirmAddFileToSet(object sender, System.EventArgs e)
        {
            ProgressDialog progressDialog;
            // Created up front so the thread and UI lambdas share one variable; the thread
            // replaces it with the server's result.
            Response<PlanRoom> moveResponseItemWithErrors = new Response<PlanRoom>();

            if (UtilitiesHelper.CheckForNetwork(myMasterActivityContext))
            {
                progressDialog = CustomDialog.ShowProgressDialog(myMasterActivityContext, GeneralString.LabelPleaseWait);


                // The network call runs off the UI thread, and every view and dialog change is
                // posted back through RunOnUiThread.
                new Thread(() =>
                {
                    // No sets are added in this case, so null goes in the sets argument.
                    moveResponseItemWithErrors = TalriTix.Core.ProjectDA.AddToSet(projectDetailId, myFilesToAdd, null, mySetKeyDestination);

                    myMasterActivityContext.RunOnUiThread(() =>
                {
                    if (bidProjectDetailActivity != null)
                        bidProjectDetailActivity.SwipeToRefresh__AccordingToOpenFragment();

                    // This activity is closing, so the failure dialog is raised on the detail
                    // activity instead.
                    Finish();
                    progressDialog.Hide();

                    // The response lists what could not be handled: one failed file gives 0 + 0 +
                    // 1 = 1 and shows the dialog, while all zeros shows nothing.
                    if (moveResponseItemWithErrors.ResponseObject.PlanRoomSets.Count + moveResponseItemWithErrors.ResponseObject.PlanRoomFolders.Count + moveResponseItemWithErrors.ResponseObject.PlanRoomFiles.Count > 0)
                        if (bidProjectDetailActivity != null)
                            CustomDialog.ShowListViewPlanRoomDialog(bidProjectDetailActivity, BidProjectDetailString.LabelTheseItemsCouldntBeMoved, moveResponseItemWithErrors.ResponseObject, GeneralString.LabelOk);
                });
                }).Start();
            }
        }

        /// <summary>
        /// Starts the explorer to add existing files into the set with the given key, and stores
        /// the caller as the activity to refresh afterwards.
        /// </summary>
        public static void SetAndStartActivity_CaseAddExistingFile(BidProjectDetailActivity myBidProjectDetailActivity, string mySetKeyDestination)
        {
            // The menu is marked closed before the new activity opens.
            MainMenu.Instance.menuOpen = false;
            bidProjectDetailActivity = myBidProjectDetailActivity;

            Bundle bundle = new Bundle();

            bundle.PutString("keyProjectDetailId", myBidProjectDetailActivity.projectDetailId);
            bundle.PutString("keyProjectDetailName", myBidProjectDetailActivity.projectDetailName);
            bundle.PutString("KeyPlanRoomItemId", mySetKeyDestination);

            // Only the case, ids and set key are sent, so the move lists stay empty in this mode.
            string myCase = JsonConvert.SerializeObject(PlanRoomExplorerCases.Add_ExistingFile_InSet);
            bundle.PutString("KeyPlanRoomExplorerCases", myCase);

            Intent intent = new Intent(myBidProjectDetailActivity, typeof(PlanRoomExplorerActivity));
            intent.PutExtras(bundle);
            myBidProjectDetailActivity.StartActivity(intent);
        }

        /// <summary>
        /// Click handler for moves: the root adapter can yield a set or a folder, the subset
        /// adapter only sets and the subfolder adapter only folders; each opened item is pushed
        /// onto its trail.
        /// </summary>
        public void HandlePlanRoomItemStandardClick_OpenSetAndFolder(object sender, int position)
        {
            currentPlanRoomAdapter = (Android.Support.V7.Widget.RecyclerView.Adapter)sender;

            if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SetsAndFoldersAndFilesAdapter))
            {
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).GetSetOrFolderSelected(position, out selectedSet, out selectedFolder);
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubSetsAndFileAdapter))
            {
                ((PlanRoom_SubSetsAndFileAdapter)currentPlanRoomAdapter).GetSetSelected(position, out selectedSet);
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubFoldersAndFilesAdapter))
            {
                ((PlanRoom_SubFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderSelected(position, out selectedFolder);
            }

            if (selectedFolder != null)
            {
                listOfFoldersForNavigation.Add(selectedFolder);
                BidProjectPlanRoom_SubfolderAndFileFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName, selectedFolder.Name, selectedFolder.FolderKey.ToString());
            }

            if (selectedSet != null)
            {
                listOfSetsForNavigation.Add(selectedSet);
                BidProjectPlanRoom_SubsetAndFileFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName, selectedSet.Name, selectedSet.SetKey.ToString());
            }

            SetGeneralToolbar();
        }

        /// <summary>
        /// Moves the selected items to the last opened level. Sets take priority: if any set was
        /// opened, files and sets go through AddToSet to it; otherwise files and folders go through
        /// MoveToFolder.
        /// </summary>
        public void ConfirmMove(object sender, System.EventArgs e)
        {
            ProgressDialog progressDialog;
            Response<PlanRoom> moveResponseItemWithErrors = new Response<PlanRoom>();

            if (UtilitiesHelper.CheckForNetwork(myMasterActivityContext))
            {
                progressDialog = CustomDialog.ShowProgressDialog(myMasterActivityContext, GeneralString.LabelPleaseWait);


                new Thread(() =>
                {
                    // "0" is the folder destination when no folder was opened, meaning the plan
                    // room root.
                    string keyDestinationFolder = "0";

                    if (listOfSetsForNavigation.Count > 0)
                    {
                        // After opening sets with keys 5 then 9 the destination is "9".
                        keyDestinationFolder = listOfSetsForNavigation.Last().SetKey.ToString();
                        moveResponseItemWithErrors = TalriTix.Core.ProjectDA.AddToSet(projectDetailId, myFilesToMove, mySetsToMove, keyDestinationFolder);
                    }
                    else
                    {
                        if (listOfFoldersForNavigation.Count > 0)
                            keyDestinationFolder = listOfFoldersForNavigation.Last().FolderKey.ToString();

                        moveResponseItemWithErrors = TalriTix.Core.ProjectDA.MoveToFolder(projectDetailId, myFilesToMove, myFoldersToMove, keyDestinationFolder);
                    }

                    myMasterActivityContext.RunOnUiThread(() =>
                    {
                        // Refresh, Finish, hiding progress and the failure dialog follow the same
                        // order as ConfirmAddFileToSet.
                        if (bidProjectDetailActivity != null)
                            bidProjectDetailActivity.SwipeToRefresh__AccordingToOpenFragment();

                        Finish();
                        progressDialog.Hide();

                        if (moveResponseItemWithErrors.ResponseObject.PlanRoomSets.Count + moveResponseItemWithErrors.ResponseObject.PlanRoomFolders.Count + moveResponseItemWithErrors.ResponseObject.PlanRoomFiles.Count > 0)
                            if (bidProjectDetailActivity != null)
                                CustomDialog.ShowListViewPlanRoomDialog(bidProjectDetailActivity, BidProjectDetailString.LabelTheseItemsCouldntBeMoved, moveResponseItemWithErrors.ResponseObject, GeneralString.LabelOk);
                    });

                }).Start();
            }
        }

        /// <summary>
        /// Launcher for folder moves; the refresh target is taken from
        /// BidProjectDetailActivity.self rather than passed in.
        /// </summary>
        public static void SetAndStartActivity_CaseMoveFolderOrFile(Activity myActivity, string projectDetailId, string projectDetailName, List<PlanRoomFiles> mySelectedFiles, List<PlanRoomFoldersOrSubfolder> mySelectedFolders)
        {
            MainMenu.Instance.menuOpen = false;
            bidProjectDetailActivity = BidProjectDetailActivity.self;

            Bundle bundle = new Bundle();

            bundle.PutString("keyProjectDetailId", projectDetailId);
            bundle.PutString("keyProjectDetailName", projectDetailName);

            // Lists travel as JSON strings in the Intent, so the explorer works on deserialized
            // copies of the caller's objects.
            string mySelectedFilesString = JsonConvert.SerializeObject(mySelectedFiles);
            string mySelectedFoldersString = JsonConvert.SerializeObject(mySelectedFolders);

            string myCase = JsonConvert.SerializeObject(PlanRoomExplorerCases.MoveFolderOrFile);

            bundle.PutString("KeyPlanRoomExplorerCases", myCase);
            bundle.PutString("keySelectedFiles", mySelectedFilesString);
            bundle.PutString("keySelectedFolders", mySelectedFoldersString);

            Intent intent = new Intent(myActivity, typeof(PlanRoomExplorerActivity));
            intent.PutExtras(bundle);
            myActivity.StartActivity(intent);
        }

        /// <summary>
        /// Launcher for set moves; it sends files and sets but no folders, so myFoldersToMove stays
        /// empty.
        /// </summary>
        public static void SetAndStartActivity_CaseMoveSubSetOrFile(Activity myActivity, string projectDetailId, string projectDetailName, List<PlanRoomFiles> mySelectedFiles, List<PlanRoomSetsOrSubset> mySelectedSets)
        {
            MainMenu.Instance.menuOpen = false;
            bidProjectDetailActivity = BidProjectDetailActivity.self;

            Bundle bundle = new Bundle();

            bundle.PutString("keyProjectDetailId", projectDetailId);
            bundle.PutString("keyProjectDetailName", projectDetailName);

            string mySelectedSetsString = JsonConvert.SerializeObject(mySelectedSets);
            string mySelectedFilesString = JsonConvert.SerializeObject(mySelectedFiles);

            string myCase = JsonConvert.SerializeObject(PlanRoomExplorerCases.MoveSubSetOrFile);

            bundle.PutString("KeyPlanRoomExplorerCases", myCase);
            bundle.PutString("KeySelectedSets", mySelectedSetsString);
            bundle.PutString("keySelectedFiles", mySelectedFilesString);

            Intent intent = new Intent(myActivity, typeof(PlanRoomExplorerActivity));
            intent.PutExtras(bundle);
            myActivity.StartActivity(intent);
        }

        /// <summary>
        /// Set-only navigation: opening a set pushes it on the trail, which makes it the
        /// destination ConfirmMove will use.
        /// </summary>
        public void HandlePlanRoomItemStandardClick_OpenSet(object sender, int position)
        {
            currentPlanRoomAdapter = (Android.Support.V7.Widget.RecyclerView.Adapter)sender;

            if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SetsAndFoldersAndFilesAdapter))
            {
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).GetSetSelected(position, out selectedSet);               
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubSetsAndFileAdapter))
            {
                ((PlanRoom_SubSetsAndFileAdapter)currentPlanRoomAdapter).GetSetSelected(position, out selectedSet);
            }


            if (selectedSet != null)
            {
                listOfSetsForNavigation.Add(selectedSet);

                if (listOfSetsForNavigation.Count > 0)
                    RightButtons.Add(new NavigationBarButton(System.Convert.ToChar("\uE044"), ConfirmMove, myMasterActivityContext));
                BidProjectPlanRoom_SubsetAndFileFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName, selectedSet.Name, selectedSet.SetKey.ToString());
            }
            // The toolbar rebuild decides the final buttons from the updated trail and selections.
            SetGeneralToolbar();
        }



        /// <summary>
        /// Folder-only navigation: opening a folder pushes it, so a later folder move targets it.
        /// </summary>
        public void HandlePlanRoomItemStandardClick_OpenFolder(object sender, int position)
        {
            currentPlanRoomAdapter = (Android.Support.V7.Widget.RecyclerView.Adapter)sender;

            if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SetsAndFoldersAndFilesAdapter))
            {
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderSelected(position, out selectedFolder);
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubFoldersAndFilesAdapter))
            {
                ((PlanRoom_SubFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderSelected(position, out selectedFolder);
            }

            if (selectedFolder != null)
            {
                listOfFoldersForNavigation.Add(selectedFolder);
                BidProjectPlanRoom_SubfolderAndFileFragment.StartFragment(myMasterActivityContext, projectDetailId, projectDetailName, selectedFolder.Name, selectedFolder.FolderKey.ToString());
            }

            SetGeneralToolbar();
        }
    }
}
