/*
 * Runs the screen that shows one or more incoming files, with the user, project and destination
 * folder, before they are uploaded to a plan room. The fragment is hosted by
 * AddNewFileOrPhotoActivity, and all shared state lives on that activity: the parallel file name
 * and path lists, the selected folder, the root flag, the project id and the cameFromOutSide flag.
 * OnCreateView binds and styles the views, sets a back button, locks the drawer and then calls
 * Populate. Populate picks one of three states: a login prompt, a storage-permission prompt, or
 * the file details. Uploading validates the input, closes the screen and posts the files from a
 * background thread.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace TalriTix.Droid
{
    /// <summary>
    /// Fragment whose layout switches between an alert block (login or permission) and a
    /// file-details block; only one of the two is visible at a time.
    /// </summary>
    public class AddNewFileOrPhotoFragment:Android.Support.V4.App.Fragment
    {
        View rootView;
        public LinearLayout linearLayoutAlert, linearLayoutFolderOrSetDestination , linearLayoutProjectDestination;
        TextView textViewFileNameLabel,textViewDestinationLabel,textViewDestinationValue, textViewUserInfoValue, textViewUserLabel,
                 textViewProjectNameValue, textViewProjectLabel;
        LinearLayout linearLayoutFileInfoContent, linearLayoutSelectDestionationProject;
        public EditText editTextFileName;
        public ListView listViewFilesNames;
        ImageView imageViewPhoto;
        TextView textViewAlertMessage; 
        Button buttonGoToZALLENEX;
        /// <summary>
        /// Host activity, cast in OnCreateView; the cast throws if the fragment is attached to any
        /// other activity type.
        /// </summary>
        AddNewFileOrPhotoActivity addPlanRoomItemActivity;
        /// <summary>
        /// Copies of the host intent's action and MIME type, read once when the view is created.
        /// </summary>
        public string fragmentAction, fragmentType;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Set before anything else because every later step reads or writes state on the host
            // activity.
            addPlanRoomItemActivity = (AddNewFileOrPhotoActivity)Activity;
            fragmentAction = addPlanRoomItemActivity.Intent.Action;
            fragmentType = addPlanRoomItemActivity.Intent.Type;
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            rootView = inflater.Inflate(Resource.Layout.AddFileOrPhotoFragment, container, false);

            linearLayoutAlert = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutAlert);
            linearLayoutFileInfoContent = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutFileInfoContent);
            linearLayoutFolderOrSetDestination = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutFolderOrSetDestination);
            linearLayoutProjectDestination = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutProjectDestination);
            linearLayoutSelectDestionationProject = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSelectDestionationProject);
            imageViewPhoto = rootView.FindViewById<ImageView>(Resource.Id.imageViewPhoto);
            textViewFileNameLabel = rootView.FindViewById<TextView>(Resource.Id.textViewFileNameLabel);
            textViewDestinationLabel = rootView.FindViewById<TextView>(Resource.Id.textViewDestinationLabel);
            textViewAlertMessage = rootView.FindViewById<TextView>(Resource.Id.textViewAlertMessage);
            textViewUserLabel = rootView.FindViewById<TextView>(Resource.Id.textViewUserLabel);
            textViewUserInfoValue = rootView.FindViewById<TextView>(Resource.Id.textViewUserInfoValue);
            textViewProjectLabel = rootView.FindViewById<TextView>(Resource.Id.textViewProjectLabel);
            textViewProjectNameValue = rootView.FindViewById<TextView>(Resource.Id.textViewProjectNameValue);
            textViewDestinationValue = rootView.FindViewById<TextView>(Resource.Id.textViewDestinationValue);
            buttonGoToZALLENEX = rootView.FindViewById<Button>(Resource.Id.buttonGoToZALLENEX);
            editTextFileName = rootView.FindViewById<EditText>(Resource.Id.editTextFileName);
            listViewFilesNames = rootView.FindViewById<ListView>(Resource.Id.listViewFilesNames);


            StylesManager.Instance.Set01_Body2Menu(textViewFileNameLabel);
            StylesManager.Instance.Set01_Body2Menu(textViewDestinationLabel);
            StylesManager.Instance.Set01_Subheadline(textViewAlertMessage);
            StylesManager.Instance.Set01_Body2Menu(textViewUserLabel);
            StylesManager.Instance.Set01_Subheadline(textViewUserInfoValue);
            StylesManager.Instance.Set01_Body2Menu(textViewProjectLabel);
            StylesManager.Instance.Set01_Subheadline(textViewProjectNameValue);
            StylesManager.Instance.Set07_Subheadline(textViewDestinationValue);
            StylesManager.Instance.Set01_Subheadline(editTextFileName);

            StylesManager.Instance.SetOrangeButton(buttonGoToZALLENEX);

            // Navigation bar buttons are cleared before the back button is added below, so it is
            // not added on top of buttons left from an earlier screen.
            addPlanRoomItemActivity.ClearLeftAndRightButtons(true, true);

           
            // The glyph is the single character converted from the string "m"; tapping it hands
            // control to the activity's back handling.
            addPlanRoomItemActivity.LeftButtons.Add(new NavigationBarButton(Convert.ToChar("m"), (object sender, EventArgs args) =>
            {
                addPlanRoomItemActivity.OnBackPressed();
            }, addPlanRoomItemActivity));

            // Keeps the side drawer closed and unopenable while this screen is shown.
            addPlanRoomItemActivity.sceneView.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);

            // Runs last, because each of its branches changes visibility and text on views bound
            // above.
            Populate();

            return rootView;
        }

        /// <summary>
        /// The login check comes first, so storage permission is never requested without a user;
        /// the permission prompt is only the fallback when the request reports no permission.
        /// </summary>
        private void Populate() {
            if (string.IsNullOrEmpty(UserSharedPreferences.Instance.GetPassportkey()))
            {
    
                ShowButtonGoToZALLENEX();
                return;
            }
            // The result is stored on the activity so other code can read it; the integer code
            // tags this request so its answer can be told apart from other permission requests.
            addPlanRoomItemActivity.haveStoragePermission = UtilitiesHelper.RequestDangerousPermission(addPlanRoomItemActivity, ZALLENEXAndroidConstants.permissionsStorage, rootView, Core.BidProjectDetailString.LabelStoragePermissionNecessaryToUpload, (int)ZALLENEXAndroidConstants.PERMISSION_CODES.STORAGE_ADD_FROM_OUTSIDE);
            if (addPlanRoomItemActivity.haveStoragePermission)
            {
               
                ShowFileInfoContent();
                return;
            }
            ShowButtonRequestPermission();
        }

        /// <summary>
        /// Swaps to the alert block and turns the shared alert button into a "request permission"
        /// button, removing the right-hand navigation button so no upload can be started.
        /// </summary>
        private void ShowButtonRequestPermission() {
    
            linearLayoutAlert.Visibility = ViewStates.Visible;
            linearLayoutFileInfoContent.Visibility = ViewStates.Gone;
            addPlanRoomItemActivity.ClearLeftAndRightButtons(false, true);

            // Detaches the project-list opener so the destination row cannot be tapped while
            // permission is missing.
            linearLayoutFolderOrSetDestination.Click -= addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
            buttonGoToZALLENEX.Text = Core.BidProjectDetailString.LabelRequestStoragePermission;
            // Removes the login handler, because the same button serves both alert states.
            buttonGoToZALLENEX.Click -= HandleButtonGoToZALLENEX;
            buttonGoToZALLENEX.Click += delegate
            {
                // Asks again on each tap and refreshes the stored flag; the screen does not switch
                // to the file details from here.
                addPlanRoomItemActivity.haveStoragePermission = UtilitiesHelper.RequestDangerousPermission(addPlanRoomItemActivity, ZALLENEXAndroidConstants.permissionsStorage, rootView, Core.BidProjectDetailString.LabelStoragePermissionNecessaryToUpload, (int)ZALLENEXAndroidConstants.PERMISSION_CODES.STORAGE_ADD_FROM_OUTSIDE);
            };
        }

        /// <summary>
        /// Shows the no-user alert, and its button leads to the login screen.
        /// </summary>
        private void ShowButtonGoToZALLENEX() {
       
            textViewAlertMessage.Text = Core.GeneralString.LabelAlertThereIsNoUserLogged;
            buttonGoToZALLENEX.Text = Core.GeneralString.LabelGoToZALLENEX;
            linearLayoutAlert.Visibility = ViewStates.Visible;
            linearLayoutFileInfoContent.Visibility = ViewStates.Gone;

            // Removing before adding keeps a single subscription even if this method runs more
            // than once.
            buttonGoToZALLENEX.Click -= HandleButtonGoToZALLENEX;
            buttonGoToZALLENEX.Click += HandleButtonGoToZALLENEX;
        }
    
        /// <summary>
        /// Fills the file, user, project and destination sections first, then decides whether an
        /// upload button can be offered.
        /// </summary>
        private void ShowFileInfoContent() {
      
            linearLayoutAlert.Visibility = ViewStates.Gone;
            linearLayoutFileInfoContent.Visibility = ViewStates.Visible;
            SetEditTextOrListView();
            SetUserInformation();
            SetProjectInformation();
            SetFileDestination();


            // An upload button appears only once a destination exists (a real folder or the plan
            // room root); otherwise the right-hand buttons are cleared so nothing can be uploaded
            // without a target.
            if (addPlanRoomItemActivity.trueFolderSelected != null || addPlanRoomItemActivity.planRoomRootSelected) {
                addPlanRoomItemActivity.RightButtons.Add(new NavigationBarButton('\ue044',
                       HandleUploadFileInZALLENEX_ForRootAndSubFolders, addPlanRoomItemActivity));
            } else {
                 addPlanRoomItemActivity.ClearLeftAndRightButtons(false,true);
            }
            
        }

        /// <summary>
        /// Sets the destination row's label, value and tap action. Files arriving from outside with
        /// no destination yet show a "select" value, and tapping opens the project list. Otherwise
        /// the row shows the chosen folder or the root, and tapping opens the folder browser.
        /// </summary>
        internal void SetFileDestination() {
            textViewDestinationLabel.Text = addPlanRoomItemActivity.cameFromOutSide ? Core.BidProjectDetailString.LabelSelectDestination : Core.BidProjectDetailString.LabelFileWillBeSavedIn;
            if (addPlanRoomItemActivity.cameFromOutSide && addPlanRoomItemActivity.trueFolderSelected == null && !addPlanRoomItemActivity.planRoomRootSelected) {
                textViewDestinationValue.Text = Core.GeneralString.LabelSelect;

                // Focus moves to the destination row so the pending choice is the first thing the
                // user meets.
                linearLayoutFolderOrSetDestination.RequestFocus();
                linearLayoutFolderOrSetDestination.Click -= addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                linearLayoutFolderOrSetDestination.Click += addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                return;
            }

            // A chosen folder wins over the root flag when both are set.
            if (addPlanRoomItemActivity.trueFolderSelected!=null) {
                textViewDestinationValue.Text = addPlanRoomItemActivity.trueFolderSelected.Name;
            } else if (addPlanRoomItemActivity.planRoomRootSelected) {
                textViewDestinationValue.Text = Core.BidProjectDetailString.LabelPlanRoomRoot;
            }
      
            // Removed then added so repeated calls leave exactly one subscription of this handler.
            linearLayoutFolderOrSetDestination.Click -= addPlanRoomItemActivity.HandleChangeDestinationForNewFile_StartFoldersAndFilesFragment;
            linearLayoutFolderOrSetDestination.Click += addPlanRoomItemActivity.HandleChangeDestinationForNewFile_StartFoldersAndFilesFragment;
        }

        /// <summary>
        /// Shows the user's full name. When the in-memory passport key is empty the user is
        /// reloaded from the network behind a progress dialog; with no network the labels are left
        /// as they are.
        /// </summary>
        void SetUserInformation() {

            //USER INFORMATION

            ProgressDialog pd;
            if (string.IsNullOrEmpty(Core.User.Instance.passportKey))
            {
                if (UtilitiesHelper.CheckForNetwork(addPlanRoomItemActivity))
                {
                    pd = CustomDialog.ShowProgressDialog(addPlanRoomItemActivity, Core.GeneralString.LabelLoadingUserInfo);
                    // Taps outside the dialog do not dismiss it, so it stays up until the user
                    // data has loaded.
                    pd.SetCanceledOnTouchOutside(false);

               

                    // The network call runs on a worker thread; the labels and the dialog are only
                    // touched inside RunOnUiThread, because Android views belong to the UI thread.
                    new Thread(new ThreadStart(delegate
                    {
                        // Both keys come from stored preferences; the name shown afterwards is
                        // read from Core.User.Instance once this call returns.
                        Core.UserDA.GetUserByKey(UserSharedPreferences.Instance.GetUserkey(), UserSharedPreferences.Instance.GetPassportkey());

                        
                        addPlanRoomItemActivity.RunOnUiThread(() => {
                            textViewUserLabel.Text = Core.GeneralString.LabelUser;
                            textViewUserInfoValue.Text = Core.User.Instance.FullName;
                            pd.Dismiss();
                        });
                    })).Start();
                }
            }
            else
            {
                textViewUserLabel.Text = Core.GeneralString.LabelUser;
                textViewUserInfoValue.Text = Core.User.Instance.FullName;
            }
        }
        
        /// <summary>
        /// With no project id the project row is hidden and its tap handler removed; otherwise it
        /// shows the project name and tapping opens the project list.
        /// </summary>
        void SetProjectInformation() {
       
            if (string.IsNullOrEmpty(addPlanRoomItemActivity.trueProjectDetailId))
            {
                linearLayoutSelectDestionationProject.Visibility = ViewStates.Gone;
                linearLayoutProjectDestination.Click -= addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
            }
            else {
                linearLayoutSelectDestionationProject.Visibility = ViewStates.Visible;
                textViewProjectLabel.Text = Core.BidProjectDetailString.LabelProject;
                textViewProjectNameValue.Text = addPlanRoomItemActivity.trueProjectDetailName;

                StylesManager.Instance.Set07_Subheadline(textViewProjectNameValue);
            
                linearLayoutProjectDestination.Click -= addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
                linearLayoutProjectDestination.Click += addPlanRoomItemActivity.HandleProjectAndRootOrFolderOrSetSelection_StartBidProjectsListFragment;
            }
         
        }

        /// <summary>
        /// Exactly one file gets an editable name field and a possible image preview; any other
        /// count, including zero, gets a read-only list of names. Name and path lists are indexed
        /// in parallel, so they must have the same length.
        /// </summary>
        void SetEditTextOrListView() {
            imageViewPhoto.Visibility = ViewStates.Gone;

            if (addPlanRoomItemActivity.filePathStringList.Count == 1)
            {
                textViewFileNameLabel.Text = Core.GeneralString.LabelFileName;
                listViewFilesNames.Visibility = ViewStates.Gone;
                editTextFileName.Visibility = ViewStates.Visible;
                if (!string.IsNullOrEmpty(addPlanRoomItemActivity.fileNameStringList[0])) {
                    // Only the part after the last dot is removed: "plan.v2.pdf" gives index 7 and
                    // the field shows "plan.v2"; a name with no dot is shown whole.
                    int extensionDotIndex = addPlanRoomItemActivity.fileNameStringList[0].LastIndexOf('.');
                    string nameWithoutExtension = extensionDotIndex >= 0 ? addPlanRoomItemActivity.fileNameStringList[0].Substring(0, extensionDotIndex) : addPlanRoomItemActivity.fileNameStringList[0];
                    editTextFileName.Text = nameWithoutExtension;

                    editTextFileName.RequestFocus();
                    // Selecting the whole name lets the first keystroke replace it.
                    editTextFileName.SelectAll();
                }
                else {
                    // An empty name leaves the field blank with a hint instead.
                    editTextFileName.Hint = Core.GeneralString.LabelFileName;
                }
                ShowImagePreview();
            }
            else {
                textViewFileNameLabel.Text = Core.GeneralString.LabelFiles;
                editTextFileName.Visibility = ViewStates.Gone;
                listViewFilesNames.Visibility = ViewStates.Visible;
                var adapter = new ArrayAdapter<string>(Activity,Resource.Layout.ItemTextView,addPlanRoomItemActivity.fileNameStringList);
                listViewFilesNames.Adapter = adapter;
                // The list's height is set from its rows after the adapter is attached, since the
                // rows must exist before they can be measured.
                UtilitiesHelper.SetListViewHeightBasedOnChildren(listViewFilesNames);
            }

           
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, so the value checked is, for example, ".JPG"; a
        /// preview is loaded only when that upper-cased form is in the image extension set. On a
        /// 1080×1920 screen the target is 360 wide by 960 tall. If loading returns null, the image
        /// stays hidden as SetEditTextOrListView left it.
        /// </summary>
        void ShowImagePreview() {
           
            if (ZALLENEXAndroidConstants.imageExtensionsPossibility.Contains(Path.GetExtension(addPlanRoomItemActivity.filePathStringList[0]).ToUpperInvariant()))
            {
                //PEQUEÑA
                int height = Resources.DisplayMetrics.HeightPixels / 2;
                int width = Resources.DisplayMetrics.WidthPixels / 3;


                Bitmap bitmap = FileUtilities.LoadAndResizeBitmap(addPlanRoomItemActivity.filePathStringList[0], width, height);
                if (bitmap != null)
                {
                    imageViewPhoto.Visibility = ViewStates.Visible;
                    imageViewPhoto.SetImageBitmap(bitmap);
                    bitmap = null;
                }
                // Forces a collection after the bitmap reference is dropped.
                GC.Collect();
            }
        }

        void HandleButtonGoToZALLENEX(object sender, EventArgs e)
        {
            Intent changeView = new Intent(addPlanRoomItemActivity, typeof(LoginActivity));
            // NewTask plus ClearTop, followed by Finish, leaves the login screen without this
            // activity behind it, so Back does not return here.
            changeView.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            addPlanRoomItemActivity.StartActivity(changeView);
            addPlanRoomItemActivity.Finish();
        }

        /// <summary>
        /// Validation and the network check run on the UI thread before any work starts. The worker
        /// then shows a toast and closes the screen through RunOnUiThread, takes a new notification
        /// key, applies the edited name, and passes the lists to the plan room manager.
        /// </summary>
        public void HandleUploadFileInZALLENEX_ForRootAndSubFolders(object sender, EventArgs e)
        {
     
            if (AreUploadFileParametersOk() && UtilitiesHelper.CheckForNetwork(Activity))
            {
                new Thread(new ThreadStart(() =>
                  {
                      Activity.RunOnUiThread(() =>
                      {
                          Toast.MakeText(Activity, Core.GeneralString.LabelUploadingFiles, ToastLength.Short).Show();
                          Activity.OnBackPressed();
                      });

                      // The shared counter is increased before the post, so this upload gets its
                      // own notification key.
                      ZALLENEXAndroidConstants.planRoomUploadFileNotificationKey++;
                      UpdateNameFromEditText();
                      // "0" is sent as the folder key when no real folder is chosen, which is the
                      // plan room root case.
                      string selectedFolderKey = "0";
                      if (addPlanRoomItemActivity.trueFolderSelected != null)
                      {
                          selectedFolderKey = addPlanRoomItemActivity.trueFolderSelected.FolderKey.ToString();
                      }

                      PlanRoomManager.Instance.HandlePostProjectPlanRoomFile(addPlanRoomItemActivity, addPlanRoomItemActivity.trueProjectDetailId, selectedFolderKey, addPlanRoomItemActivity.fileNameStringList, addPlanRoomItemActivity.filePathStringList, addPlanRoomItemActivity.cameFromOutSide, false,ZALLENEXAndroidConstants.planRoomUploadFileNotificationKey);
        
                      
                  })).Start();
            }
        }

        /// <summary>
        /// For a single file, rebuilds the name from the edited text plus the original extension:
        /// original "plan.v2.pdf" with edited text "Level1" becomes "Level1.pdf". Empty edit text
        /// leaves the stored name unchanged; with several files nothing changes.
        /// </summary>
        public void UpdateNameFromEditText() {

            if (addPlanRoomItemActivity.filePathStringList.Count == 1)
            {
                string fileExtension = string.Empty;
                if (addPlanRoomItemActivity.fileNameStringList[0].Contains(".")) {
                    fileExtension = addPlanRoomItemActivity.fileNameStringList[0].Substring(addPlanRoomItemActivity.fileNameStringList[0].LastIndexOf('.') + 1);
                }
           
                string fileNameFromEditText = editTextFileName.Text;
                if (addPlanRoomItemActivity.filePathStringList.Count == 1 && !string.IsNullOrEmpty(fileNameFromEditText))
                {
                    addPlanRoomItemActivity.fileNameStringList[0] = fileNameFromEditText +"."+ fileExtension;
                }
            }
        }

        /// <summary>
        /// Returns false and shows a long toast on the first failed rule. A name is required only
        /// in the single-file case; with several files only the destination text is checked.
        /// </summary>
        bool AreUploadFileParametersOk() {

            if (addPlanRoomItemActivity.filePathStringList.Count == 1 && string.IsNullOrEmpty(editTextFileName.Text))
            {
                Toast.MakeText(Activity, Core.BidProjectDetailString.LabelFileNameRequired, ToastLength.Long).Show();
                return false;
            }
            else if (string.IsNullOrEmpty(textViewDestinationValue.Text))
            {
                Toast.MakeText(Activity, Core.BidProjectDetailString.LabelLocationRequired, ToastLength.Long).Show();
                return false;
            }

            return true;
        }

    }
}
