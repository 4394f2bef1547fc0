/*
 * Collects one or more files to upload into a project's plan room. The files arrive either as
 * content shared from another app through send or send-multiple intents, or from inside the app
 * through JSON-serialized extras built by SetAndStart_AddNewFileOrPhotoActivity. OnCreate reads
 * the project, the destination folder and the path and name lists. When no paths are given, it
 * resolves each content URI to a local file on a worker thread, downloading it into a hidden
 * temporary folder if needed, and then shows AddNewFileOrPhotoFragment. The storage-permission
 * callback reruns that preparation and wires up the upload button and the destination picker. A
 * stack of opened folders is pushed on folder taps and popped on Back; the activity finishes when
 * stopped and removes the temporary folder when destroyed.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Interop;
using Newtonsoft.Json;
using TalriTix.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using static Android.Support.V7.Widget.SearchView;

namespace TalriTix.Droid
{
    /// <summary>
    /// Single-instance launch plus the two catch-all MIME filters let this activity receive any
    /// shared file or file set; handling screen-size and orientation changes here keeps rotation
    /// from recreating it and rerunning OnCreate.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme",
              LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
              WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "*/*")]
    [IntentFilter(new[] { Intent.ActionSendMultiple }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "*/*")]
    public class AddNewFileOrPhotoActivity : MasterActivity
    {
        //search
        Android.Support.V7.Widget.RecyclerView.Adapter currentPlanRoomAdapter;

        //files
        Android.Net.Uri[] fileUriArray;

        internal List<bool> showSetFolderFile = new List<bool>(2);

        //classes
        public AddNewFileOrPhotoFragment addPlanRoomItemFragment;
        // Set only when the project picker is opened; the search handler and OnBackPressed both
        // read it.
        BidProjectsListFragment bidProjectsListFragment;

        //navigation folders
        public List<PlanRoomFoldersOrSubfolder> listOfFoldersForNavigation = new List<PlanRoomFoldersOrSubfolder>();
        public List<PlanRoomSetsOrSubset> listOfSetsForNavigation = new List<PlanRoomSetsOrSubset>();

        //general variables
        public List<string> fileNameStringList;
        public List<string> filePathStringList;
        public bool haveStoragePermission;
        public bool haveCameraPermission;
        public bool cameFromOutSide;

        public BidProjectDetailActivity.PlanRoomCases myPlanRoomCurrentCase;

        //to avoid resizing issue
        public MasterActivity myMasterActivityContext;

        // Filled through the adapters' GetFolderSelected out parameter in
        // HandleItemClick_OpenFolder.
        public PlanRoomFoldersOrSubfolder lastFolderNavigated;

        // Project used when opening subfolders while browsing; it is separate from
        // trueProjectDetailId, which comes from the intent.
        public string projectNavigatedDetailId;
        public string projectNavigatedDetailName;

        //folder and file root definition
        //use this when yourself define a folder
        public PlanRoomFoldersOrSubfolder trueFolderSelected;
        public string trueProjectDetailId;
        public string trueProjectDetailName;
        //use this when yourself define the root
        public bool planRoomRootSelected;

        // Decides between two start paths: with known file paths the fragment opens at once,
        // otherwise the shared URIs are resolved in the background first.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            sceneView.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
            myMasterActivityContext = this;

            ZALLENEXTitle = GeneralString.LabelSendFileToZALLENEX;

            //initial setup

            //ID and name of the project to be selected
            this.trueProjectDetailId = this.Intent.GetStringExtra("keyProjectDetailId");
            this.trueProjectDetailName = this.Intent.GetStringExtra("keyProjectDetailName");

            //from insurance or others app?
            this.cameFromOutSide = this.Intent.GetBooleanExtra("KeyPlanRoomComeFromExternalApp", true);
            // A share from another app carries neither extra, so cameFromOutSide keeps its default
            // of true and the root flag stays false.
            this.planRoomRootSelected = this.Intent.GetBooleanExtra("KeyPlanRoomRoot", false);

            //check incoming folder selected, if any
            var selectedPlanRoomItemString = this.Intent.GetStringExtra("keyPlanRoomItemObject");
            // A missing extra leaves trueFolderSelected untouched; an empty string explicitly sets
            // it to null, meaning no folder chosen.
            if (selectedPlanRoomItemString != null)
            {
                //get folder selected
                this.trueFolderSelected = (selectedPlanRoomItemString != string.Empty ? (PlanRoomFoldersOrSubfolder)JsonConvert.DeserializeObject(selectedPlanRoomItemString, typeof(PlanRoomFoldersOrSubfolder)) : null);
            }

            //check incoming file path name
            var filePathString = this.Intent.GetStringExtra("keyFilePath");

            //when we already have a list of path for files to upload
            if (filePathString != null)
            {
                // Expects the JSON array written under the same key by
                // SetAndStart_AddNewFileOrPhotoActivity.
                this.filePathStringList = (List<string>)JsonConvert.DeserializeObject(filePathString, typeof(List<string>));
            }
            else if (this.filePathStringList == null)
            {
                // Guarantees a non-null list so the Count checks below and the Add calls in
                // SetPathAndNameLists work.
                this.filePathStringList = new List<string>();
            }

            //check incoming file name
            var fileNameString = this.Intent.GetStringExtra("KeyPlanRoomItemName");

            //get list or instantiate
            if (fileNameString != null)
            {
                this.fileNameStringList = (List<string>)JsonConvert.DeserializeObject(fileNameString, typeof(List<string>));
            }
            else if (this.fileNameStringList == null)
            {
                this.fileNameStringList = new List<string>();
            }

			//do we come from an external app (send intent)?
			if (this.filePathStringList.Count == 0)
			{
				// No paths means the files are only known as URIs, either from a share intent or
				// from the KeyPlanRoomFileUri extra; the fragment opens once the worker thread has
				// resolved them.
				this.SetFileURIArray(this.Intent.Action);
				this.GetFileInfoFromURI_AndStartFragment();
			}
			else
			{
				//make sure we have the same list lenght for the names
				if (this.filePathStringList.Count != this.fileNameStringList.Count)
				{
					// Names are rebuilt from the paths when the two lists differ in length, so
					// each path has a display name.
					this.SetFileNameList();
				}

				// All paths are already local, so no URI work or progress dialog is needed.
				this.StartAddPlanRoomItemFragment();
			}
        }

        // Handles the result of the storage-permission request for files added from outside; any
        // other request code is ignored.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                //storage
                case (int)ZALLENEXAndroidConstants.PERMISSION_CODES.STORAGE_ADD_FROM_OUTSIDE:
                    // Only the first grant result is read, so this request code stands for a
                    // single storage permission.
                    if (grantResults[0] == Permission.Granted)
                    {
                        if (this.addPlanRoomItemFragment != null)
                        {
                            // Reruns URI resolution now that storage can be read; when it finishes
                            // it replaces the fragment with a new instance.
                            this.GetFileInfoFromURI_AndStartFragment();

                            UtilitiesHelper.SetSnackBar(myActivity, this.sceneView, BidProjectDetailString.LabelFeedbackStoragePermissionGranted).Show();
                            this.haveStoragePermission = true;
                            this.addPlanRoomItemFragment.linearLayoutAlert.Visibility = ViewStates.Gone;

                            if (this.trueFolderSelected != null || this.planRoomRootSelected)
                            {
                                // The upload action is offered only when a destination is known,
                                // either a chosen folder or the plan-room root.
                                this.RightButtons.Add(new NavigationBarButton(Convert.ToChar(0xe044), this.addPlanRoomItemFragment.HandleUploadFileInZALLENEX_ForRootAndSubFolders, this));
                            }
                            else
                            {
                                // With no destination, the right-side buttons are removed so an
                                // upload cannot start.
                                this.ClearLeftAndRightButtons(false, true);
                            }

                            if (this.cameFromOutSide)
                            {
                                //destination root
                                this.addPlanRoomItemFragment.linearLayoutFolderOrSetDestination.Click -= HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                                // The handler is removed before it is added, so a repeated grant
                                // never attaches it twice.
                                this.addPlanRoomItemFragment.linearLayoutFolderOrSetDestination.Click += HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                            }
                        }
                    }
                    else
                    {
                        if (this.addPlanRoomItemFragment != null)
                        {
                            UtilitiesHelper.SetSnackBar(myActivity, this.sceneView, BidProjectDetailString.LabelFeedbackStoragePermissionDenied).Show();
                            // On denial the alert panel is shown, the upload button is removed and
                            // the destination picker is detached.
                            this.addPlanRoomItemFragment.linearLayoutAlert.Visibility = ViewStates.Visible;
                            this.ClearLeftAndRightButtons(false, true);

                            //destination root
                            this.addPlanRoomItemFragment.linearLayoutFolderOrSetDestination.Click -= HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // The last opened folder is popped before the base call so the folder stack stays in step
        // with the fragment back stack.
        public override void OnBackPressed()
        {
            //leaving a subfolder: its parent is the destination again
            if (this.listOfFoldersForNavigation.Count > 0)
            {
                this.listOfFoldersForNavigation.RemoveAt(this.listOfFoldersForNavigation.Count - 1);
            }

            base.OnBackPressed();

            // If neither fragment was ever created there is nothing to go back to, so the activity
            // closes itself.
            if (this.bidProjectsListFragment == null && this.addPlanRoomItemFragment == null)
            {
                this.Finish();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Same hidden folder that SetPathAndNameLists downloads into.
            Java.IO.File tempFolder = new Java.IO.File(System.IO.Path.Combine(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "SB Downloads"), ".ZALLENEXTemporalFiles"));
            if (tempFolder.Exists())
            {
                tempFolder.Delete();
            }
        }

        // Finishing whenever the screen stops means the next launch creates the activity again, so
        // OnCreate reads the new intent's extras.
        protected override void OnStop()
        {
            base.OnStop();
            this.Finish();
        }

        // Fills fileUriArray from the multi-share list, the single-share stream, or the in-app
        // KeyPlanRoomFileUri parcelable array.
        private void SetFileURIArray(string myIntentAction)
        {
            if (myIntentAction == Intent.ActionSendMultiple)
            {
                //multiple pictures sharing
                IList listOfFiles = this.Intent.GetParcelableArrayListExtra(Intent.ExtraStream);
                // The array has one slot per shared item.
                this.fileUriArray = new Android.Net.Uri[listOfFiles.Count];

                for (int i = 0; i < listOfFiles.Count; i++)
                {
                    // The as cast leaves a null slot for any item that is not a Uri.
                    this.fileUriArray[i] = listOfFiles[i] as Android.Net.Uri;
                }
            }
            else
            {
                Android.OS.IParcelable[] listOfFiles;

                //just one file sharing
                if (myIntentAction == Intent.ActionSend || this.filePathStringList.Count == 1)
                {
                    // A single share is wrapped in a one-element array so both branches fill
                    // fileUriArray in the same way.
                    listOfFiles = new Android.OS.IParcelable[] { (Android.Net.Uri)this.Intent.GetParcelableExtra(Intent.ExtraStream) };
                }
                else
                {
                    //files from the app
                    listOfFiles = this.Intent.GetParcelableArrayExtra("KeyPlanRoomFileUri");
                }

                // Items are copied from the parcelable array one by one, since a parcelable array
                // cannot simply be treated as a Uri array.
                this.fileUriArray = new Android.Net.Uri[listOfFiles.Length];
                for (int j = 0; j < listOfFiles.Length; j++)
                {
                    this.fileUriArray[j] = listOfFiles[j] as Android.Net.Uri;
                }
            }
        }

        // Derives each display name from its path; for example, a path ending in
        // /Download/plan.pdf yields plan.pdf at the same index.
        private void SetFileNameList()
        {
            for (int i = 0; i < this.filePathStringList.Count; i++)
            {
                //insert file name taking just the name and extension
                this.fileNameStringList.Insert(i, FileUtilities.GetFileNameWithExtensionFromPath(this.filePathStringList[i]));
            }
        }

        // Runs on the worker thread; it appends to the path and name lists in matching order, one
        // entry per resolved URI.
        private void SetPathAndNameLists()
        {
            //check for files not downloaded yet
            if (this.filePathStringList.Count != this.fileUriArray.Length)
            {
                // Each URI is tried in order; a URI that is neither local nor downloadable is
                // skipped, so the lists can end up shorter than fileUriArray.
                for (int i = 0; i < this.fileUriArray.Length; i++)
                {
                    Android.Net.Uri uri = this.fileUriArray[i];
                    var authority = uri.Authority;

                    //check if file has been downloaded from external app, and expose file path
                    //primary:emulated/0/Download/3.jpg
                    string path = FileUtilities.GetPathFromUri(uri, this);

                    // A URI that maps to an existing local file is used in place, without copying.
                    Java.IO.File file = new Java.IO.File(path);
                    if (file.Exists())
                    {
                        // Path and name are added together so their indexes stay paired.
                        this.filePathStringList.Add(path);
                        this.fileNameStringList.Add(FileUtilities.GetFileNameWithExtensionFromPath(path));
                    }
                    else if (UtilitiesHelper.CheckForNetwork(this))
                    {
                        //temp directory
                        string temporalDirectory = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "SB Downloads");
                        // The leading dot makes the folder hidden, and OnDestroy removes it.
                        temporalDirectory = System.IO.Path.Combine(temporalDirectory, ".ZALLENEXTemporalFiles"); //HIDDEN
                        new Java.IO.File(temporalDirectory);

                        //start download
                        AndroidLocalFile localFile = FileUtilities.DownloadFileFromUri(this, this.fileUriArray[i], temporalDirectory);
                        // A failed download returns null and adds nothing.
                        if (localFile != null)
                        {
                            this.filePathStringList.Add(localFile.File.Path);
                            this.fileNameStringList.Add(localFile.File.Name);
                        }
                    }
                }
            }
        }

        // Replaces the content frame without adding to the back stack, so Back from the upload
        // screen goes through OnBackPressed rather than to an earlier fragment.
        public void StartAddPlanRoomItemFragment()
        {
            this.ClearLeftAndRightButtons(true, true);

            this.addPlanRoomItemFragment = new AddNewFileOrPhotoFragment();
            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayoutContentMainScene, this.addPlanRoomItemFragment).Commit();
        }

        // Shows a progress dialog, resolves files off the UI thread because resolving may download
        // them, and then opens the fragment on the UI thread.
        private void GetFileInfoFromURI_AndStartFragment()
        {
            Android.App.ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPreparingFiles);

            //thread helper
            Thread myThreadForPreparingFilesToUpload = new Thread(delegate ()
            {
                this.SetPathAndNameLists();

                this.RunOnUiThread(() =>
                {
                    // Fragment transactions must run on the UI thread, so this is posted back
                    // there.
                    this.StartAddPlanRoomItemFragment();
                });

                //cancel dialog
                progressDialog.Dismiss();
            });

            //start thread
            myThreadForPreparingFilesToUpload.Start();
        }

        // Opens the project picker so the user can choose a destination project; it is added to
        // the back stack so Back returns to the upload screen.
        public void HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment(object sender, EventArgs e)
        {
            this.ClearLeftAndRightButtons(true, true);
            this.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

            //bundle
            Bundle myBundle = new Bundle();
            // Tells the list fragment it is picking a project instead of just browsing.
            myBundle.PutString("KeyProjectAction", "KeyProjectActionSelectBidProject"); //use in select project for selected folder
            // Starts with an empty filter, so every project is listed.
            myBundle.PutString("keyProjectTextForSearch", "");

            this.bidProjectsListFragment = new BidProjectsListFragment();
            this.bidProjectsListFragment.Arguments = myBundle;

            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayoutContentMainScene, this.bidProjectsListFragment).AddToBackStack(null).Commit();
        }

        // Opens the sets and folders view for the project that came with the intent, so the user
        // can pick a different destination.
        public void HandleChangeDestinationForNewFile_StartFoldersAndFilesFragment(object sender, EventArgs e)
        {
            BidProjectPlanRoom_SetsAndFoldersAndFilesFragment.StartFragment(this.myMasterActivityContext, this.trueProjectDetailId, this.trueProjectDetailName);
        }

        // The sender adapter's exact runtime type decides which selection API is called; a
        // subclass matches neither branch.
        public void HandleItemClick_OpenFolder(object sender, int position)
        {
            currentPlanRoomAdapter = (Android.Support.V7.Widget.RecyclerView.Adapter)sender;

            if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SetsAndFoldersAndFilesAdapter))
            {
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderSelected(position, out this.lastFolderNavigated);
                ((PlanRoom_SetsAndFoldersAndFilesAdapter)currentPlanRoomAdapter).ChangeItemSelectStatus(position);
            }
            else if (currentPlanRoomAdapter.GetType() == typeof(PlanRoom_SubFoldersAndFilesAdapter))
            {
                ((PlanRoom_SubFoldersAndFilesAdapter)currentPlanRoomAdapter).GetFolderSelected(position, out this.lastFolderNavigated);
                ((PlanRoom_SubFoldersAndFilesAdapter)currentPlanRoomAdapter).ChangeItemSelectStatus(position);
            }

            //show detail for the selected folder
            if (this.lastFolderNavigated != null)
            {
                //add current folder to the list of folders
                listOfFoldersForNavigation.Add(this.lastFolderNavigated);

                // Opens the tapped folder's contents, passing its key as a string, for the project
                // currently being browsed.
                BidProjectPlanRoom_SubfolderAndFileFragment.StartFragment(this.myMasterActivityContext, this.projectNavigatedDetailId, this.projectNavigatedDetailName, this.lastFolderNavigated.Name, this.lastFolderNavigated.FolderKey.ToString());
            }
        }

        // When the search action is chosen, typing filters the project list; the text is
        // lower-cased before it is passed to DoFilter.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.actionSearch)
            {
                View searchItemHandler = MenuItemCompat.GetActionView(item);
                JavaObjectExtensions.JavaCast<SearchView>(searchItemHandler).QueryTextChange += (object sender, QueryTextChangeEventArgs e) =>
                {
                    string searchString = e.NewText.ToLower();
                    // Relies on the project picker having been opened, since that is what sets
                    // bidProjectsListFragment.
                    this.bidProjectsListFragment.DoFilter(searchString);
                };
            }

            return base.OnOptionsItemSelected(item);
        }

        // Builds the extras that OnCreate reads, so each key here must match the key read there;
        // it also closes an existing instance before starting a new one.
        public static void SetAndStart_AddNewFileOrPhotoActivity(Activity myActivity, string myProjectDetailId, string myProjectDetailName, PlanRoomFoldersOrSubfolder myFolder, Android.Net.Uri[] myFileUriList, List<string> myFilePathToUploadList, List<string> myFileNameList, AddNewFileOrPhotoActivity myAddPlanRoomItemActivity_self_Instance)
        {
            //set values
            Bundle myBundle = new Bundle();
            myBundle.PutString("keyProjectDetailId", myProjectDetailId);
            myBundle.PutString("keyProjectDetailName", myProjectDetailName);

            // Only in-app URI lists are stored here; share intents carry their own stream extra.
            if (myFileUriList != null)
            {
                myBundle.PutParcelableArray("KeyPlanRoomFileUri", myFileUriList);
            }

            // A folder is passed as JSON and means the root is not the target, while a null folder
            // marks the plan-room root as the destination.
            if (myFolder != null)
            {
                //convert object into string
                string folderSelectedString = JsonConvert.SerializeObject(myFolder);

                //add folder if any
                myBundle.PutString("keyPlanRoomItemObject", folderSelectedString);
                myBundle.PutBoolean("KeyPlanRoomRoot", false);
            }
            else
            {
                myBundle.PutBoolean("KeyPlanRoomRoot", true);
            }

            // When paths are supplied, OnCreate skips URI resolution and opens the fragment
            // directly.
            if (myFilePathToUploadList != null)
            {
                //this is from ZALLENEX
                string filesToUploadPath = JsonConvert.SerializeObject(myFilePathToUploadList);
                myBundle.PutString("keyFilePath", filesToUploadPath);
            }

            if (myFileNameList != null)
            {

                string fileNames = JsonConvert.SerializeObject(myFileNameList);
                myBundle.PutString("KeyPlanRoomItemName", fileNames);
            }

            //check from witch activity the user is coming from
            if (myActivity.GetType() == typeof(BidProjectDetailActivity))
            {
                myBundle.PutBoolean("KeyPlanRoomComeFromExternalApp", false);
            }

            //start activity
            if (myAddPlanRoomItemActivity_self_Instance != null)
            {
                //finish actual activity
                myAddPlanRoomItemActivity_self_Instance.Finish();
            }

            //load activity
            Intent myIntent = new Intent(myActivity, typeof(AddNewFileOrPhotoActivity));
            myIntent.PutExtras(myBundle);
            myIntent.SetType("*/*");
            // Launches through an explicit intent built with the target type.
            myActivity.StartActivity(myIntent);
        }
    }
}
