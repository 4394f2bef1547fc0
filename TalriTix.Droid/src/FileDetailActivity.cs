/*
 * Shows the details of one plan-room file inside a hosted fragment and offers edit, move, set,
 * local-delete and server-delete actions from a custom header. The "more" header button builds a
 * popup whose rows vary with whether a local download exists and whether the screen was opened
 * from a set. The handlers subscribed to the adapter's numbered events must follow that same row
 * order. Server changes run on a background thread and post their outcome back to the UI thread,
 * where each response status is shown to the user. The intent extras, the fragment reference and
 * the popup window are fields shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Net;
using Java.IO;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using System.Threading;

namespace TalriTix.Droid
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, rotating the device
    /// does not recreate the activity, so OnCreate runs once and the fields and fragment persist
    /// across rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/CustomAppTheme", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class FileDetailActivity : MasterActivity
    {
        /// <summary>
        /// Created in OnCreate and read by the header delegates, the permission callback and
        /// DeleteLocalFile for its projectFile, buttonOpenFile and buttonDownload, so it must exist
        /// before any of those run.
        /// </summary>
        public PlanRoomFileInfoFragment planRoomFileInfoFragment;
        /// <summary>
        /// Replaced by a new popup on every tap of the "more" button; the action handlers dismiss
        /// whichever popup was created last.
        /// </summary>
        public ListPopupWindow listPopupWindow;
        /// <summary>
        /// Read from intent extras in OnCreate, and sent as the project key for every server call
        /// made by this activity.
        /// </summary>
        public string projectDetailId;
        /// <summary>
        /// Project name used, together with fileName, to build the local download path for the
        /// file.
        /// </summary>
        public string projectDetailName;
        public string fileName;
        public string fileKey;
        /// <summary>
        /// Non-empty only when SetAndStartActivity found a set in the navigation path; its presence
        /// adds the "remove from set" action to the popup.
        /// </summary>
        public string setKey;
        /// <summary>
        /// Filled only when no set was in the navigation path but a folder was, because
        /// SetAndStartActivity writes at most one of the set and folder extras.
        /// </summary>
        public string folderKey;
        /// <summary>
        /// Set by OnRequestPermissionsResult to match the user's answer to the storage permission
        /// request.
        /// </summary>
        public bool haveStoragePermission;

        /// <summary>
        /// Extra keys shared by SetAndStartActivity (writer) and OnCreate (reader); changing one
        /// side without the other leaves the fields null.
        /// </summary>
        public const string KEY_FILE_ID = "keyFileId";
        public const string KEY_FILE_NAME = "keyFileName";
        public const string KEY_SET_ID = "keySetId";
        public const string KEY_FOLDER_ID = "keyFolderId";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These two keys are literals rather than constants, so they must stay identical to
            // the strings used in SetAndStartActivity.
            projectDetailId = this.Intent.GetStringExtra("keyProjectDetailId");
            projectDetailName = this.Intent.GetStringExtra("keyProjectDetailName");
            setKey = this.Intent.GetStringExtra(KEY_SET_ID);
            folderKey = this.Intent.GetStringExtra(KEY_FOLDER_ID);
            fileKey = this.Intent.GetStringExtra(KEY_FILE_ID);
            fileName = this.Intent.GetStringExtra(KEY_FILE_NAME);

            // Replace rather than Add keeps a single info fragment in the container.
            planRoomFileInfoFragment = new PlanRoomFileInfoFragment();
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.planRoomContainerLayout, planRoomFileInfoFragment).Commit();

            #region CUSTOM HEADER

            // Header title shown for this screen.
            ZALLENEXTitle = BidProjectDetailString.LabelFileDetails;

            UtilitiesHelper.HideFab(this, this.fabInMaster);

            /* left buttons */
            //BACK
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

            /* right buttons */
            //EDIT
            RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue03a"), delegate
            {
                // Passes the fragment's current projectFile; if the fragment has not loaded it yet
                // and it is null, EditFileInfo returns without showing a dialog.
                FileDetailActivity.EditFileInfo(this, projectDetailId, projectDetailName, planRoomFileInfoFragment.projectFile);
            }, this));

            //MORE
            RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue072"), delegate
            {
                // A fresh popup per tap, so handlers from an earlier tap are not attached to this
                // one.
                listPopupWindow = new ListPopupWindow(this);
                // Row order here defines positions 0, 1, 2, and so on, which the adapter maps to
                // FirstActionClick, SecondActionClick and the following events; the subscriptions
                // below depend on this exact order.
                var lstActionItems = new List<string>
                {
                    BidProjectDetailString.LabelAddToSet,
                    BidProjectDetailString.LabelMoveToFolder
                };

                // Local path derived from project name and file name, the same derivation
                // DeleteLocalFile and ConfirmEditFile use.
                Java.IO.File localFile = new Java.IO.File(FileUtilities.GetCompleteFilePathToDownload(projectDetailName, fileName));
                // The "clean download" row appears only when the file is on disk and the fragment
                // currently shows its open button.
                if (localFile.Exists() && planRoomFileInfoFragment.buttonOpenFile.Visibility == ViewStates.Visible)
                {
                    lstActionItems.Add(BidProjectDetailString.LabelCleanDownload);
                }

                // Removing from a set is offered only when the screen was opened from within a
                // set.
                if (!string.IsNullOrEmpty(setKey))
                {
                    lstActionItems.Add(BidProjectDetailString.LabelRemoveFromSet);
                }

                // Delete is always appended last, so its position is 2, 3 or 4 depending on the
                // two optional rows above.
                lstActionItems.Add(BidProjectDetailString.LabelDeleteFileTitle);

                FileDetailActionsAdapter adapter = new FileDetailActionsAdapter(this, lstActionItems);

                // RightButtons[1] is the "more" button, the second entry added to RightButtons
                // above.
                listPopupWindow.AnchorView = RightButtons[1];
                // Sizes come from the anchor button: for a 48 px wide, 48 px high button the width
                // is 456, the horizontal offset is -384 and the vertical offset is -38
                // (Convert.ToInt32 of 38.4).
                listPopupWindow.Width = Convert.ToInt32(RightButtons[1].Width * 9.5);
                listPopupWindow.SetAdapter(adapter);
                listPopupWindow.VerticalOffset = -Convert.ToInt32(RightButtons[1].Height * 0.8);
                listPopupWindow.HorizontalOffset = -RightButtons[1].Width * 8;
                listPopupWindow.Show();

                // Position 0, add to set: sends a minimal PlanRoomFiles holding only the key and
                // name, with an empty list of sets, to the explorer activity.
                adapter.FirstActionClick += (object s, EventArgs ev) =>
                {
                    List<PlanRoomFiles> filesToMove = new List<PlanRoomFiles>();
                    PlanRoomFiles newFile = new PlanRoomFiles();
                    newFile.FileKey = planRoomFileInfoFragment.projectFile.FileKey;
                    newFile.Name = planRoomFileInfoFragment.projectFile.Name;
                    filesToMove.Add(newFile);
                    PlanRoomExplorerActivity.SetAndStartActivity_CaseMoveSubSetOrFile(this, projectDetailId, projectDetailName, filesToMove, new List<PlanRoomSetsOrSubset>());
                    listPopupWindow.Dismiss();
                };

                // Position 1, move to folder: same minimal file list, with an empty folder list,
                // for the folder-move mode of the explorer.
                adapter.SecondActionClick += (object s, EventArgs ev) =>
                {
                    List<PlanRoomFiles> filesToMove = new List<PlanRoomFiles>();
                    PlanRoomFiles newFile = new PlanRoomFiles();
                    newFile.FileKey = planRoomFileInfoFragment.projectFile.FileKey;
                    newFile.Name = planRoomFileInfoFragment.projectFile.Name;
                    filesToMove.Add(newFile);
                    PlanRoomExplorerActivity.SetAndStartActivity_CaseMoveFolderOrFile(this, projectDetailId, projectDetailName, filesToMove, new List<PlanRoomFoldersOrSubfolder>());
                    listPopupWindow.Dismiss();
                };

                // Repeats the row conditions so each handler lands on the event for its row. With
                // a local file and a set key the rows are add, move, clean, remove, delete, giving
                // events three, four and five; with neither, the rows are add, move, delete and
                // delete is the third event.
                if (localFile.Exists() && planRoomFileInfoFragment.buttonOpenFile.Visibility == ViewStates.Visible)
                {
                    adapter.ThirdActionClick += HandleDeleteLocalFile;
                    if (!string.IsNullOrEmpty(setKey))
                    {
                        adapter.FourthActionClick += HandleRemoveFileFromSet;
                        adapter.FifthActionClick += HandleDeleteFileFromFolderOrRoot;
                    }
                    else
                    {
                        adapter.FourthActionClick += HandleDeleteFileFromFolderOrRoot;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(setKey))
                    {
                        adapter.ThirdActionClick += HandleRemoveFileFromSet;
                        adapter.FourthActionClick += HandleDeleteFileFromFolderOrRoot;
                    }
                    else
                    {
                        adapter.ThirdActionClick += HandleDeleteFileFromFolderOrRoot;
                    }
                }
            }, this));
            #endregion
        }

        /// <summary>
        /// Starts this screen from the project detail activity, copying its project ids and the
        /// tapped file into intent extras. The deepest entry of the set navigation path wins, then
        /// the deepest folder; with neither, both keys are left out.
        /// </summary>
        public static void SetAndStartActivity(BidProjectDetailActivity bidProjectDetailContext)
        {
            // Marks the shared main menu as closed before navigating away.
            MainMenu.Instance.menuOpen = false;

            Intent newIntent = new Intent(bidProjectDetailContext, typeof(FileDetailActivity));

            Bundle bidProjectBundle = new Bundle();
            bidProjectBundle.PutString("keyProjectDetailId", bidProjectDetailContext.projectDetailId);
            bidProjectBundle.PutString("keyProjectDetailName", bidProjectDetailContext.projectDetailName);

            bidProjectBundle.PutString(FileDetailActivity.KEY_FILE_NAME, bidProjectDetailContext.touchedFileItem.Name);
            bidProjectBundle.PutString(FileDetailActivity.KEY_FILE_ID, bidProjectDetailContext.touchedFileItem.FileKey.ToString());
            // Set navigation takes precedence, so a file reached through a set never also carries
            // a folder key.
            if (bidProjectDetailContext.listOfSetsForNavigation.Count != 0)
            {
                // Count - 1 picks the last, most recently entered set in the navigation list.
                bidProjectBundle.PutString(FileDetailActivity.KEY_SET_ID, bidProjectDetailContext.listOfSetsForNavigation[bidProjectDetailContext.listOfSetsForNavigation.Count - 1].SetKey.ToString());
            }
            else if (bidProjectDetailContext.listOfFoldersForNavigation.Count != 0)
            {
                string folderKey = bidProjectDetailContext.listOfFoldersForNavigation[bidProjectDetailContext.listOfFoldersForNavigation.Count - 1].FolderKey.ToString();
                bidProjectBundle.PutString(FileDetailActivity.KEY_FOLDER_ID, folderKey);
            }

            newIntent.PutExtras(bidProjectBundle);
            bidProjectDetailContext.StartActivity(newIntent);
        }

        /// <summary>
        /// Only the storage request code from the info fragment is handled here; results for other
        /// request codes are ignored. Only the first grant result is read.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == PlanRoomFileInfoFragment.REQUEST_STORAGE_PERMISSION)
            {
                // Check if the permission has been granted
                if (grantResults[0] == Permission.Granted)
                {
                    // Granted: show feedback, make the download button visible and wire it with
                    // the active style.
                    UtilitiesHelper.SetSnackBar(myActivity, this.coordinatorLayout, BidProjectDetailString.LabelFeedbackStoragePermissionGranted).Show();
                    haveStoragePermission = true;
                    planRoomFileInfoFragment.buttonDownload.Visibility = ViewStates.Visible;
                    // FIRST!!! remove just in case was added
                    planRoomFileInfoFragment.buttonDownload.Click -= planRoomFileInfoFragment.HandleButtonDownloadClicked;
                    // The preceding removal means that repeated grants leave exactly one
                    // subscription, so one click never runs the download handler twice.
                    planRoomFileInfoFragment.buttonDownload.Click += planRoomFileInfoFragment.HandleButtonDownloadClicked;
                    StylesManager.Instance.Set07_Button(planRoomFileInfoFragment.buttonDownload);
                }
                else
                {
                    // Denied: the click handler is detached and the button is restyled, but its
                    // visibility is not changed.
                    UtilitiesHelper.SetSnackBar(myActivity, this.coordinatorLayout, BidProjectDetailString.LabelFeedbackStoragePermissionDenied).Show();
                    haveStoragePermission = false;
                    planRoomFileInfoFragment.buttonDownload.Click -= planRoomFileInfoFragment.HandleButtonDownloadClicked;
                    StylesManager.Instance.Set03_Button(planRoomFileInfoFragment.buttonDownload);
                }
            }
        }

        /** EDIT FILE INFO **/
        //due a permissions need to be accessible from plan room explorer
        public static void EditFileInfo(Activity myActivity, string projectKey, string projectName, ProjectFiles projectFile)
        {
            #region Custom Dialog
            // The current publish date and description prefill the edit dialog.
            DateTime? newPublishDateOriginal = null;
            string fileDescriptionOriginal = null;
            // With no file there is nothing to edit, so the method returns without a dialog.
            if (projectFile != null)
            {
                newPublishDateOriginal = projectFile.PublishDate;
                fileDescriptionOriginal = projectFile.Description;
            }
            else
            {
                return;
            }

            EditText editTextItemName;
            TextView editTextItemPublishDate;
            EditText editTextItemDescription;
            Button buttonEditItemConfirm = null;

            // Only the base name is edited, and the extension is reattached on confirm. For
            // "plan.v2.pdf" the extension is "pdf" and the edited name is "plan.v2"; a name
            // without a dot is edited whole with an empty extension.
            string extensionBackUp = string.Empty;
            string nameWithoutFileExtension = projectFile.Name;
            if (projectFile.Name.Contains("."))
            {
                extensionBackUp = projectFile.Name.Substring(projectFile.Name.LastIndexOf('.') + 1);
                nameWithoutFileExtension = projectFile.Name.Substring(0, projectFile.Name.LastIndexOf('.'));
            }
            // The dialog helper returns its input views and confirm button through out parameters
            // so the confirm handler below can read them.
            AlertDialog dialogForEdit = CustomDialog.ShowDialogForEditFile(myActivity, BidProjectDetailString.LabelEditFile, nameWithoutFileExtension, newPublishDateOriginal, fileDescriptionOriginal, out editTextItemName, out editTextItemPublishDate, out editTextItemDescription, out buttonEditItemConfirm);
            // If the helper did not produce both the dialog and the button, no confirm handler is
            // attached.
            if ((buttonEditItemConfirm != null) && (dialogForEdit != null))
            {
                buttonEditItemConfirm.Click += delegate
                {
                    // Empty input stays empty so that ConfirmEditFile reports the empty-name
                    // error; otherwise the saved extension is added back, so "plan.v3" becomes
                    // "plan.v3.pdf".
                    string newNameChanged = editTextItemName.Text == string.Empty ? string.Empty : editTextItemName.Text + "." + extensionBackUp;
                    FileDetailActivity.ConfirmEditFile(myActivity, projectKey, projectName, projectFile, newNameChanged, editTextItemPublishDate.Text, editTextItemDescription.Text);
                
                    // The dialog closes after confirm even when validation fails and an error
                    // alert is shown instead.
                    if (dialogForEdit.IsShowing)
                        dialogForEdit.Dismiss();
                };
            }
            #endregion
        }
        //due a permissions need to be accessible from plan room explorer
        private static void ConfirmEditFile(Activity myActivity, string projectKey, string projectName, ProjectFiles projectFile, string newName, string newPublishedDate, string newDescription)
        {
            // The name is validated before any network check, so an invalid name never reaches the
            // server.
            if (!PlanRoom.ValidateFileOrFolderName(newName))
            {
                if (String.IsNullOrEmpty(newName))
                {
                    CustomDialog.ShowAlertDialog(myActivity, BidProjectDetailString.LabelEmptyName, GeneralString.LabelError).Show();
                }
                else
                {
                    CustomDialog.ShowAlertDialog(myActivity, BidProjectDetailString.LabelValidateName, GeneralString.LabelError).Show();
                }
                return;
            }

            // The update proceeds only when the network check passes.
            if (UtilitiesHelper.CheckForNetwork(myActivity))
            {
                #region Progress Dialog
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myActivity, GeneralString.LabelPleaseWait);
                // The server call runs off the UI thread; every view and toast update is posted
                // back through RunOnUiThread.
                new System.Threading.Thread(new ThreadStart(delegate
                {
                    // When the date field still shows the "select date" label, no date was picked,
                    // so null is sent instead of the label text.
                    if (newPublishedDate == GeneralString.LabelSelectDate)
                    {
                        newPublishedDate = null;
                    }
                    // The last two patch arguments are passed as null here.
                    Response<ProjectFiles> planRoomResponse = ProjectDA.PatchProjectPlanRoomFile(projectKey, projectFile.FileKey.ToString(), newName, newPublishedDate, newDescription, null, null);
                    myActivity.RunOnUiThread(() =>
                    {
                        switch (planRoomResponse.Status)
                        {
                            case StatusCode.Successful:
                                // Exact type check: the detail screen repopulates its fragment,
                                // and any other caller is handled as BidProjectDetailActivity and
                                // refreshes its open fragment.
                                if (myActivity.GetType() == typeof(FileDetailActivity))
                                {
                                    (myActivity as FileDetailActivity).planRoomFileInfoFragment.Populate();
                                }
                                else
                                {
                                    (myActivity as BidProjectDetailActivity).SwipeToRefresh__AccordingToOpenFragment();
                                }

                                //rename local file if file exists
                                Java.IO.File originalFile = new Java.IO.File(FileUtilities.GetCompleteFilePathToDownload(projectName, projectFile.Name));
                                // The local copy is renamed so later path lookups, built from
                                // project and file name, still find it after the server rename.
                                Java.IO.File localFileRenamed = new Java.IO.File(FileUtilities.GetCompleteFilePathToDownload(projectName, newName));
                                if (originalFile.Exists())
                                {
                                    originalFile.RenameTo(localFileRenamed);
                                }
                                break;

                            case StatusCode.SerializationError:
                                Toast.MakeText(myActivity, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                break;

                            case StatusCode.NetworkError:
                                Toast.MakeText(myActivity, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                break;

                            // A passport key error sends the user back to login after the toast.
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myActivity, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                LoginActivity.GoToLogin(myActivity);
                                break;

                            case StatusCode.AuthorizationError:
                                Toast.MakeText(myActivity, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                break;

                            default:
                                Toast.MakeText(myActivity, planRoomResponse.Message, ToastLength.Short).Show();
                                break;
                        }
                        // The progress dialog is hidden after every status, success or failure.
                        progressDialog.Hide();
                    });
                })).Start();
                #endregion
            }
        }

        /// <summary>
        /// Asks for confirmation first; only the OK button runs the server delete.
        /// </summary>
        private void HandleDeleteFileFromFolderOrRoot(Object sender, EventArgs e)
        {
            AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(this, BidProjectDetailString.LabelSureToDeleteFile, GeneralString.LabelAlert);
            alertDialog.SetPositiveButton(GeneralString.LabelOk, DeleteFileFromFolderOrRoot);
            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate
            {
                alertDialog.Dispose();
            });
            alertDialog.Show();
        }
        private void DeleteFileFromFolderOrRoot(Object sender, EventArgs e)
        {
            if (UtilitiesHelper.CheckForNetwork(this))
            {
                #region Progress Dialog
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
                new System.Threading.Thread(new ThreadStart(delegate
                {
                    // Deletes by the file key that came from the intent, not by the fragment's
                    // loaded file.
                    Response planRoomDeleteResponse = ProjectDA.DeleteProjectPlanRoomFile(projectDetailId, fileKey.ToString());
                    this.RunOnUiThread(() =>
                    {
                        switch (planRoomDeleteResponse.Status)
                        {
                            case StatusCode.Successful:
                                Toast.MakeText(this, BidProjectDetailString.LabelFileDeleted, ToastLength.Short).Show();
                                // After a successful delete the screen is left, since the file no
                                // longer exists.
                                this.OnBackPressed();
                                break;

                            case StatusCode.SerializationError:
                                Toast.MakeText(this, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                break;

                            case StatusCode.NetworkError:
                                Toast.MakeText(this, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                break;

                            case StatusCode.PassportKeyError:
                                Toast.MakeText(this, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                LoginActivity.GoToLogin(this);
                                break;

                            case StatusCode.AuthorizationError:
                                Toast.MakeText(this, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                break;

                            default:
                                Toast.MakeText(this, planRoomDeleteResponse.Message, ToastLength.Short).Show();
                                break;
                        }

                        // The popup and progress dialog close for every outcome.
                        listPopupWindow.Dismiss();
                        progressDialog.Hide();
                    });
                })).Start();
                #endregion
            }
        }

        private void HandleRemoveFileFromSet(Object sender, EventArgs e)
        {
            // Confirmation step before removing the file from its set; OK runs RemoveFileFromSet.
            AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(this, BidProjectDetailString.LabelSureToRemoveFileFromSet, GeneralString.LabelAlert);
            alertDialog.SetPositiveButton(GeneralString.LabelOk, RemoveFileFromSet);
            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate
            {
                alertDialog.Dispose();
            });
            alertDialog.Show();
        }
        private void RemoveFileFromSet(object sender, EventArgs e)
        {
            if (UtilitiesHelper.CheckForNetwork(this))
            {
                #region Progress Dialog
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(this, GeneralString.LabelPleaseWait);
                new System.Threading.Thread(new ThreadStart(delegate
                {
                    // Sends only the project id and file key; setKey is not part of the request.
                    Response planRoomDeleteResponse = ProjectDA.DeleteProjectPlanRoomFileSet(projectDetailId, fileKey.ToString());
                    this.RunOnUiThread(() =>
                    {
                        switch (planRoomDeleteResponse.Status)
                        {
                            case StatusCode.Successful:
                                Toast.MakeText(this, BidProjectDetailString.LabelFileRemovedFromSet, ToastLength.Short).Show();
                                // On success the screen is left, as with a delete.
                                this.OnBackPressed();
                                break;

                            case StatusCode.SerializationError:
                                Toast.MakeText(this, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                break;

                            case StatusCode.NetworkError:
                                Toast.MakeText(this, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                break;

                            case StatusCode.PassportKeyError:
                                Toast.MakeText(this, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                LoginActivity.GoToLogin(this);
                                break;

                            case StatusCode.AuthorizationError:
                                Toast.MakeText(this, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                break;

                            default:
                                Toast.MakeText(this, planRoomDeleteResponse.Message, ToastLength.Short).Show();
                                break;
                        }

                        listPopupWindow.Dismiss();
                        progressDialog.Hide();
                    });
                })).Start();
                #endregion
            }
        }

        private void HandleDeleteLocalFile(Object sender, EventArgs e)
        {
            // Confirmation before removing the downloaded copy from the device; no server call is
            // involved.
            AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(this, BidProjectDetailString.LabelSureToDeleteLocalFile, GeneralString.LabelAlert);
            alertDialog.SetPositiveButton(GeneralString.LabelOk, DeleteLocalFile);
            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate
            {
                alertDialog.Dispose();
            });
            alertDialog.Show();
        }
        private void DeleteLocalFile(object sender, EventArgs e)
        {
            // Same path derivation as the popup check in OnCreate, so the entry shown there
            // matches the file deleted here.
            Java.IO.File localFile = new Java.IO.File(FileUtilities.GetCompleteFilePathToDownload(projectDetailName, fileName));
            if (localFile.Exists())
            {
                localFile.Delete();
                Toast.MakeText(this, BidProjectDetailString.LabelFileDeleted, ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, BidProjectDetailString.LabelFileDoesNotExist, ToastLength.Short).Show();
            }

            listPopupWindow.Dismiss();
            // The fragment is reset to the not-downloaded state whether or not a file was found:
            // open hidden, download shown, relabelled and clickable.
            planRoomFileInfoFragment.buttonOpenFile.Visibility = ViewStates.Gone;
            planRoomFileInfoFragment.buttonDownload.Visibility = ViewStates.Visible;
            planRoomFileInfoFragment.buttonDownload.Text = BidProjectDetailString.ButtonFileInfoDownload;
            planRoomFileInfoFragment.buttonDownload.Clickable = true;
        }
    }

    #region ADAPTER
    /// <summary>
    /// Popup list adapter that renders a fixed list of action labels and turns a tap on row N into
    /// the Nth action event, covering rows 0 to 4.
    /// </summary>
    public class FileDetailActionsAdapter : Java.Lang.Object, IListAdapter
    {
        private Activity myContext;
        List<string> itemNames;
        public View sectionItemView;

        /// <summary>
        /// Events are raised by position: row 0 raises FirstActionClick, row 4 raises
        /// FifthActionClick, with sender set to the adapter and null event arguments.
        /// </summary>
        public event EventHandler FirstActionClick;
        public event EventHandler SecondActionClick;
        public event EventHandler ThirdActionClick;
        public event EventHandler FourthActionClick;
        public event EventHandler FifthActionClick;

        /// <summary>
        /// Raises an event only when it has a subscriber, so a row with no handler attached does
        /// nothing when tapped.
        /// </summary>
        void OnFirstActionClick()
        {
            if (FirstActionClick != null)
                this.FirstActionClick(this, null);
        }
        void OnSecondActionClick()
        {
            if (SecondActionClick != null)
                this.SecondActionClick(this, null);
        }
        void OnThirdClick()
        {
            if (ThirdActionClick != null)
                this.ThirdActionClick(this, null);
        }
        void OnFourthActionClick()
        {
            if (FourthActionClick != null)
                this.FourthActionClick(this, null);
        }
        void OnFifthActionClick()
        {
            if (FifthActionClick != null)
                this.FifthActionClick(this, null);
        }

        /// <summary>
        /// The label list is kept by reference, and its order fixes which event each row raises.
        /// </summary>
        public FileDetailActionsAdapter(Activity myContext, List<string> itemNames)
        {
            this.myContext = myContext;
            this.itemNames = itemNames;
        }

        public bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// One view type per row, together with GetItemViewType returning the position, so the list
        /// never hands one row's view to another row.
        /// </summary>
        public int ViewTypeCount
        {
            get
            {
                return itemNames.Count;
            }
        }

        public int Count
        {
            get
            {
                return itemNames.Count;
            }
        }

        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public bool IsEnabled(int position)
        {
            return true;
        }

        /// <summary>
        /// No item object is exposed; rows are rendered directly from itemNames in GetView.
        /// </summary>
        public Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The position doubles as the item id, consistent with HasStableIds returning true for a
        /// list that does not change.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }

        public int GetItemViewType(int position)
        {
            return position;
        }

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row view is inflated on every call and convertView is not used; the field
            // keeps only the most recently inflated row.
            sectionItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.adapter_dashboard_item, parent, false);
            sectionItemView.SetBackgroundResource(Resource.Drawable.white_with_gray_selected);
            ItemViewHolder viewHolder = null;
            // The row position chooses which raise method the row's click invokes.
            switch (position)
            {
                case 0:
                    viewHolder = new ItemViewHolder(sectionItemView, OnFirstActionClick);
                    break;
                case 1:
                    viewHolder = new ItemViewHolder(sectionItemView, OnSecondActionClick);
                    break;
                case 2:
                    viewHolder = new ItemViewHolder(sectionItemView, OnThirdClick);
                    break;
                case 3:
                    viewHolder = new ItemViewHolder(sectionItemView, OnFourthActionClick);
                    break;
                case 4:
                    viewHolder = new ItemViewHolder(sectionItemView, OnFifthActionClick);
                    break;
            }
            StylesManager.Instance.Set01_Subheadline(viewHolder.Name);
            StylesManager.Instance.SetAppGrayIcon_Headline(viewHolder.Icon);
            // The row label is taken from the list at the same position the click event was chosen
            // for.
            viewHolder.Name.Text = itemNames[position];
            return viewHolder.ItemView;
        }

        /// <summary>
        /// Observers are not stored, because the list is fixed once the adapter is built.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer)
        {

        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {

        }

        /// <summary>
        /// Holds a row's child views and attaches the tap action; it is used only as a view
        /// container here, not inside a RecyclerView.
        /// </summary>
        public class ItemViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout Row { get; private set; }
            public TextView Name { get; private set; }
            public TextView Icon { get; private set; }

            public ItemViewHolder(View itemView, Action listener)
                : base(itemView)
            {
                Row = itemView.FindViewById<LinearLayout>(Resource.Id.container);
                Name = itemView.FindViewById<TextView>(Resource.Id.name);
                Icon = itemView.FindViewById<TextView>(Resource.Id.icon);
                // A click anywhere on the row view calls the action passed in, which raises the
                // matching adapter event.
                itemView.Click += (sender, e) => listener();
            }
        }
    }
    #endregion
}
