/*
 * Drives plan room screens on a device. It covers editing a file's details, moving items into
 * folders, adding files to sets, deleting downloads, set entries and files, creating sets, folders
 * and uploads, and receiving files shared from outside. OpenPlanRoom lands on a project's plan
 * room tab, Add opens the bottom sheet and picks a row, and Choose picks from the action list.
 * Results are checked in the screen text and, where stored, through the project data-access calls
 * with seeded project and file keys.
 */
using System.IO;
using System.Linq;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.ViewModels.Global;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 7, jobs 5b, 5c, 5d, 5e and 6: a plan room's files edited, moved, added to sets, deleted; new sets, folders and files; uploads shared from other apps.
    public class PlanRoomJobTests : DeviceTest
    {
        /// <summary>
        /// Writes a small text file in the temp folder and returns its full path for the pick and
        /// share commands. An existing file of the same name is overwritten.
        /// </summary>
        static string NewFile(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "Content of " + name);
            return path;
        }

        /// <summary>
        /// The status picks the menu entry, so awarded projects are reached the same way as bidding
        /// ones. Tab 1 is the plan room.
        /// </summary>
        void OpenPlanRoom(string project, string status = "Bidding projects")
        {
            LogIn();
            Menu(status);
            Pick("recyclerView", project);
            Do("item tabLayoutBidProjectDetail 1");
        }

        /// <summary>
        /// The second right-hand button opens the action list, and the action is then picked by its
        /// text.
        /// </summary>
        void Choose(string list, string action)
        {
            Do("tap linearLayoutMasterRightButtons.1");
            Pick(list, action);
        }

        void Add(string row)
        {
            Do("tap fabInMaster");
            Pick("listView", row);
        }

        /// <summary>
        /// Names of the files directly in the returned folder or set, for Contains checks.
        /// </summary>
        static string[] FileNames(Response<PlanRoom> room)
        {
            return room.ResponseObject.PlanRoomFiles.Select(f => f.Name).ToArray();
        }

        [Fact]
        public void AFilesNameDateAndDescriptionAreEditedStoredAndShown()
        {
            OpenPlanRoom("Lincoln Elementary");
            Pick("my_recycler_view", "Invitation to Bid.pdf");

            // The date is typed in year-month-day form, while the screen later shows
            // month/day/year. The description is stored with its HTML tags, and the web view shows
            // only the text.
            Do("tap linearLayoutMasterRightButtons.0", "type dialog_edittext1 Bid Invitation Rev.2", "tap TextViewItemPublishDate", "type datePicker 2026-12-20", "dialog OK",
                "type dialog_edittext2 <p>Read first.</p>", "tap dialog_button1", "tap textViewShowMoreInfo");

            ProjectFiles stored = ProjectDA.GetProjectFileByKey("62", "151").ResponseObject;
            // The typed name has no extension, yet the stored name ends in .pdf. If PublishDate is
            // null, the null-conditional yields null and the compare fails rather than throwing.
            Assert.Equal(("Bid Invitation Rev.2.pdf", "2026-12-20", "<p>Read first.</p>"), (stored.Name, stored.PublishDate?.ToString("yyyy-MM-dd"), stored.Description));
            Assert.Contains("textViewFileTitle (TextView): Bid Invitation Rev.2.pdf", Screen);
            Assert.Contains("textViewPublishedOnValue (TextView): 12/20/2026", Screen);
            Assert.Contains("webViewDescriptionValue (WebView): Read first.", Screen);
        }

        [Fact]
        public void TheExplorerMovesIntoAFolderAndAddsToASetListingOnceWhatCouldNotMove()
        {
            OpenPlanRoom("Harbor View", "Awarded projects");
            // A folder and a file are both selected before Move is tapped.
            Do("holditem my_recycler_view " + Row("my_recycler_view", "Drawings"), "holditem my_recycler_view " + Row("my_recycler_view", "Award Letter.pdf"), "tap linearLayoutMasterRightButtons.0");

            Pick("my_recycler_view", "Drawings");
            // With Drawings chosen as the destination, the folder itself cannot move there. The
            // dialog lists it as the one item left behind.
            Do("tap linearLayoutMasterRightButtons.0");
            Assert.Contains("myDialogTitle (TextView): These items couldn't be moved\n  dialog_listview (RecyclerView): 1 items\n    [0] D | Drawings", Screen);

            Do("tap dialog_button1");
            Pick("my_recycler_view", "Drawings");
            Pick("recyclerV", "Award Letter.pdf");
            Choose("list", "Add to set");
            Pick("my_recycler_view", "Construction Set");
            Do("tap linearLayoutMasterRightButtons.0");

            // The file is then found in the set and still in its folder, so adding it to a set
            // does not take it out of the folder.
            Assert.Contains("Award Letter.pdf", FileNames(ProjectDA.GetProjectSubsetsAndFiles(63, 161)));
            Assert.Contains("Award Letter.pdf", FileNames(ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, 63, 171)));
        }

        [Fact]
        public void AFilesDownloadedCopyItsSetAndTheFileAreEachRemovedAfterAConfirm()
        {
            OpenPlanRoom("Riverside Medical");
            Pick("my_recycler_view", "Bid Set");
            Pick("fragmentPlanRoomSubsetScrollView", "A-101 Floor Plan.pdf");
            // The trailing newline makes the match fail if the label has any text after Download.
            Assert.Contains("buttonDownload (Button): Download\n", Do("tap buttonDownload", "tap buttonQuickView", "back"));
            Do("tap buttonDownload", "tap buttonOpenFile");
            string copy = Screen.Substring(Screen.IndexOf("data=file://") + 12).Split('\n')[0];

            Choose("list", "Delete downloaded copy");
            Assert.Contains("Delete the downloaded copy of this file?", Screen);
            Assert.Contains("buttonDownload (Button): Download\n", Do("dialog OK"));
            // The copy is gone from disk, not only from the screen.
            Assert.False(File.Exists(copy));

            Choose("list", "Remove from set");
            Assert.Contains("Remove this file from the set?", Screen);
            Assert.DoesNotContain("A-101 Floor Plan.pdf", Do("dialog OK"));

            // Tapping the navigation bar leaves the set, so the same file can be reached through
            // its folder.
            Do("tap linearLayoutNavegation");
            Pick("my_recycler_view", "Drawings");
            Pick("recyclerV", "A-101 Floor Plan.pdf");
            Choose("list", "Delete file");
            Assert.DoesNotContain("A-101 Floor Plan.pdf", Do("dialog OK"));
            // Deleting the file from its folder removes it on the server, and the read of file 122
            // then fails.
            Assert.Equal(StatusCode.ClientError, ProjectDA.GetProjectFileByKey("61", "122").Status);
        }

        [Fact]
        public void TheBottomSheetAddsAnExistingFileToASetASetAFolderAFileAndAPhoto()
        {
            OpenPlanRoom("Lincoln Elementary");
            Pick("my_recycler_view", "Permit Set");
            Add("Files");
            Pick("my_recycler_view", "Drawings");
            Pick("recyclerV", "Interiors");
            // A tick shows on the picked file before the pick is confirmed.
            Assert.Contains("[0] ✔ | ID-201 Finish Plan.pdf", Pick("recyclerV", "ID-201 Finish Plan.pdf"));
            Assert.Contains("ID-201 Finish Plan.pdf", Do("tap linearLayoutMasterRightButtons.0"));

            Add("Set");
            Assert.Contains("\\uE03D | Rev B | (empty set)", Do("type dialog_edittext Rev B", "tap dialog_button1"));
            Do("tap linearLayoutNavegation");
            Add("Folder");
            Do("type dialog_edittext Photos", "tap dialog_button1");
            Add("Files");
            Do("pick " + NewFile("Scope.pdf"), "tap linearLayoutMasterRightButtons.0");
            Add("Photo");
            // The photo is renamed before upload and keeps its .jpg extension.
            Do("pick " + NewFile("IMG_0001.jpg"), "type editTextFileName Site", "tap linearLayoutMasterRightButtons.0");

            // A new folder shows as empty, next to both uploads.
            Assert.Contains("D | Photos | (empty folder)", Screen);
            Assert.Contains("Scope.pdf", Screen);
            Assert.Contains("Site.jpg", Screen);
        }

        [Fact]
        public void AFileSharedFromAnotherAppOffersTheLoginThenUploadsIntoTheChosenFolder()
        {
            string photo = NewFile("IMG_0002.jpg");
            // Sharing while no one is logged in shows a message and a button that leads to the
            // login screen.
            Do("share " + photo);
            Assert.Contains("textViewAlertMessage (TextView): No user is logged in.", Screen);
            Assert.Contains("== LoginActivity ", Do("tap buttonGoToZALLENEX"));

            LogIn();
            Do("share " + photo, "tap linearLayoutFolderOrSetDestination", "type searchView riverside\\n");
            Pick("recyclerView", "Riverside Medical");
            Pick("my_recycler_view", "Specifications");
            Assert.Contains("textViewDestinationValue (TextView): Specifications", Do("tap linearLayoutMasterRightButtons.0"));
            Do("type editTextFileName Site photo", "tap linearLayoutMasterRightButtons.0");

            // The upload lands in folder 113 of project 61 under the typed name, with .jpg kept.
            Assert.Contains("Site photo.jpg", FileNames(ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, 61, 113)));
        }

        // The rules the jobs rest on.

        [Fact]
        public void AnEmptyOrABadNameShowsItsMessageAndNothingIsStored()
        {
            OpenPlanRoom("Riverside Medical");
            Add("Folder");
            Assert.Contains("The name can't be empty.", Do("tap dialog_button1"));
            // A name with a leading hyphen is refused as invalid.
            Assert.Contains("The name contains invalid characters.", Do("dialog OK", "type dialog_edittext -Photos", "tap dialog_button1"));
            Do("dialog OK", "tap dialog_button2");

            Pick("my_recycler_view", "Project Manual.pdf");
            Assert.Contains("The name can't be empty.", Do("tap linearLayoutMasterRightButtons.0", "type dialog_edittext1 \\n", "tap dialog_button1"));
            // A leading # is refused the same way. After both refusals, the stored file name and
            // the root folder list are unchanged.
            Assert.Contains("The name contains invalid characters.", Do("dialog OK", "tap linearLayoutMasterRightButtons.0", "type dialog_edittext1 #1 Manual", "tap dialog_button1"));

            Assert.Equal("Project Manual.pdf", ProjectDA.GetProjectFileByKey("61", "121").ResponseObject.Name);
            Assert.DoesNotContain(ProjectDA.GetProjectRoot(User.Instance.passportKey, 61).ResponseObject.PlanRoomFolders, f => f.Name == "-Photos");
        }

        [Fact]
        public void AddingToASetShowsOnlySetsAndConfirmsOnlyInsideOneWhileMovingShowsOnlyFolders()
        {
            OpenPlanRoom("Riverside Medical");
            Pick("my_recycler_view", "Project Manual.pdf");

            Choose("list", "Add to set");
            // The set picker shows no folders and no confirm button until a set is entered.
            // Leaving the set hides the button again.
            Assert.DoesNotContain("Drawings", Screen);
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Screen);
            Assert.Contains("linearLayoutMasterRightButtons.0", Pick("my_recycler_view", "Bid Set"));
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Do("tap linearLayoutNavegation"));

            Do("back");
            Choose("list", "Move to folder");
            Assert.Contains("Drawings", Screen);
            // Moving lists folders and leaves sets out.
            Assert.DoesNotContain("Bid Set", Screen);
        }

        [Fact]
        public void AnUploadOffersItsButtonOnlyOnceADestinationIsChosenAndNeedsAName()
        {
            LogIn();

            // The upload screen offers no confirm button until a destination is chosen.
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Do("share " + NewFile("IMG_0003.jpg")));
            Do("tap linearLayoutFolderOrSetDestination", "type searchView lincoln\\n");
            Pick("recyclerView", "Lincoln Elementary");
            Pick("my_recycler_view", "Drawings");
            Pick("recyclerV", "Interiors");
            // Going up from Interiors to Drawings before confirming makes Drawings the
            // destination.
            Assert.Contains("textViewDestinationValue (TextView): Drawings", Do("tap linearLayoutNavegation", "tap linearLayoutMasterRightButtons.0"));
            Do("type editTextFileName \\n", "tap linearLayoutMasterRightButtons.0");

            // An empty name stops the upload with a toast.
            Assert.Contains("toast: File name is required.", Screen);
        }

        [Fact]
        public void ARefreshTheServerCannotAnswerStopsSpinningAndSaysSo()
        {
            OpenPlanRoom("Riverside Medical");
            string api = ZALLENEXGlobal.apiUrl;
            // Nothing answers at this address, so the refresh fails.
            ZALLENEXGlobal.apiUrl = "http://127.0.0.1:1/api/";
            // The finally block restores the address even if Do throws. Otherwise the static URL
            // would leave later tests pointing at the dead address.
            try
            {
                Do("tap swipeToRefreshPlanRoom_Fragment");
            }
            finally
            {
                ZALLENEXGlobal.apiUrl = api;
            }
            // The spinner stops and the failure shows as a toast.
            Assert.DoesNotContain("still busy", Screen);
            Assert.Contains("toast: NetworkError Error", Screen);
        }
    }
}
