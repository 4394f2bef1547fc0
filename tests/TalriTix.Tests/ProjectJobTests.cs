/*
 * Drives the app through a device harness: each test sends text commands through Do, Menu and
 * Pick, then checks the returned or current Screen text for widget dumps, toasts and launched
 * intents. The tests cover the bid-project list by status and by text search, the detail Info tab,
 * and the plan room's folders, sets and file actions. The last test also checks a downloaded
 * file's local path and length against the project data call for the same file. OpenRiverside is
 * shared setup that logs in, opens the bidding list and picks the seeded project, returning the
 * detail screen for a first assertion.
 */
using System.IO;
using System.Text.RegularExpressions;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 6, jobs 4a, 4b, 4c and 5a: bid projects by status and by text, a project's info, its plan room and a file.
    public class ProjectJobTests : DeviceTest
    {
        /// <summary>
        /// The list must be on screen before Pick can choose a row from recyclerView. The text
        /// returned is the screen after the pick, and callers assert on it directly.
        /// </summary>
        string OpenRiverside()
        {
            LogIn();
            Menu("Bidding projects");
            return Pick("recyclerView", "Riverside Medical");
        }

        [Fact]
        public void TheProjectsOfAStatusComeIndexedNarrowByTitleAndComeBackOnRefresh()
        {
            LogIn();

            Menu("Bidding projects");
            // The expected text pins both the index numbering and the row format of the list dump,
            // and a project of another status must not appear.
            Assert.Contains("[2] R\n    [3] @ | Riverside Medical Office Building | Due date: 03-20-2026", Screen);
            Assert.DoesNotContain("Harbor View", Screen);

            // The commands in one Do run in order: open the search action, then type into it. The
            // filter is typed in upper case, so matching ignores case.
            Do("menu action_main_activity_search", "type action_main_activity_search RIVER");
            Assert.DoesNotContain("Lincoln", Screen);
            // Pulling to refresh drops the filter, so the project that was filtered out comes back
            // as row 1.
            Assert.Contains("[1] @ | Lincoln Elementary School Renovation", Do("tap swipeToRefreshLayout"));
        }

        [Fact]
        public void ASearchByTextListsTheMatchingProjectsOrTheEmptyView()
        {
            LogIn();
            // The first left master button opens the text search. The escaped \n at the end of the
            // command submits the query.
            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu Riverside\\n");

            Pick("lstMenu", "Projects found");
            Assert.Contains("[1] @ | Riverside Medical Office Building", Screen);

            // A query that matches nothing leaves zero rows and shows the empty-message view
            // instead.
            Do("type searchView zzz\\n");
            Assert.Contains("recyclerView (RecyclerView): 0 items", Screen);
            Assert.Contains("textViewEmptyMessage", Screen);
        }

        [Fact]
        public void AProjectsInfoTabShowsItsDetailsAndItsManagersPhoneDials()
        {
            // The detail opens on tab 0 of its three tabs, so the Info fields checked below are on
            // screen without another tap.
            Assert.Contains("tabLayoutBidProjectDetail (TabLayout): tab 0 of 3: Info | Plan room | Codes", OpenRiverside());

            foreach (string shown in new[] { "txtStatus (TextView): Bidding", "textDueDate (TextView): 2026-03-20", "txtSquareFt (TextView): 48,000", "txtBidAmount (TextView): 12500000",
                "txtType (TextView): Medical Office", "txtOfficeName (TextView): Denver", "txtBidManager (TextView): Dana Whitfield", "txtOwner (TextView): Riverside Health Partners",
                "txtArchitect (TextView): Hale & Moreno Architects", "wbProjectDescription (WebView): Three-story medical office building" })
            {
                Assert.Contains(shown, Screen);
            }
            // Tapping the manager's phone must hand a tel: intent to the system. The trailing
            // newline in the expected text keeps a longer number from also matching.
            Assert.Contains("intent: android.intent.action.VIEW data=tel:3035550110\n", Do("tap txtBidmanagerPhone"));
        }

        [Fact]
        public void ThePlanRoomOpensFoldersAndSetsAndAFileThatDownloadsOpensAndQuickViews()
        {
            OpenRiverside();
            // Tab 1 is the plan room. The set row shows its subset and file counts.
            Do("item tabLayoutBidProjectDetail 1");
            Assert.Contains("\\uE03D | Bid Set | (1 subsets, 1 files)", Screen);

            Pick("my_recycler_view", "Drawings");
            // Picking the subfolder returns its screen, which must list the structural drawing.
            Assert.Contains("S-201 Foundation Plan.pdf", Pick("recyclerV", "Structural"));
            // Each tap on the navigation bar climbs one level: the first goes back to Drawings and
            // the second to the root, so the set can be opened next.
            Assert.Contains("textViewSubHeader (TextView): Drawings", Do("tap linearLayoutNavegation"));
            Do("tap linearLayoutNavegation");
            Pick("my_recycler_view", "Bid Set");
            Pick("fragmentPlanRoomSubsetScrollView", "A-101 Floor Plan.pdf");
            // The file's extra fields appear only after the show-more tap.
            Do("tap textViewShowMoreInfo");
            foreach (string shown in new[] { "textViewFileTitle (TextView): A-101 Floor Plan.pdf", "textViewUploadedOnValue (TextView): 02-10-2026", "textViewVersionValue (TextView): 2",
                "textViewPublishedOnValue (TextView): 02/10/2026", "textViewPagesAmountValue (TextView): 1", "textViewPageSizeValue (TextView): ARCH D", "webViewDescriptionValue (WebView): Level 1 floor plan." })
            {
                Assert.Contains(shown, Screen);
            }

            Assert.Contains("toast: Download finished.", Do("tap buttonDownload"));
            Assert.Contains("intent: android.intent.action.VIEW data=file://", Do("tap buttonOpenFile"));
            Assert.Contains("== FileQuickViewActivity \"TalriTix\"", Do("tap buttonQuickView"));
        }

        // The rules the jobs rest on.

        [Fact]
        public void AStatusListsOnlyItsProjectsAndAFilterMatchingNoTitleEmptiesTheList()
        {
            LogIn();

            Menu("Awarded projects");
            // Only rows of the awarded status are listed: two items, with the garage as row 1.
            Assert.Contains("recyclerView (RecyclerView): 2 items", Screen);
            Assert.Contains("[1] @ | Harbor View Parking Garage", Screen);

            // A filter that no title contains empties the list, and the empty-message view
            // appears.
            Do("menu action_main_activity_search", "type action_main_activity_search zzz");
            Assert.Contains("recyclerView (RecyclerView): 0 items", Screen);
            Assert.Contains("textViewEmptyMessage", Screen);
        }

        [Fact]
        public void TheTextSearchFindsAnyPartOfATitleInAnyCase()
        {
            LogIn();
            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu Riverside\\n");
            Pick("lstMenu", "Projects found");

            // An upper-case query that is only part of a title still matches both projects
            // containing it.
            Do("type searchView SCHOOL\\n");
            Assert.Contains("recyclerView (RecyclerView): 2 items", Screen);
            Assert.Contains("Lincoln Elementary School Renovation", Screen);
        }

        [Fact]
        public void ADownloadLandsInTheUsersFolderForTheProjectAndAFileWithoutDeepZoomHasNoQuickView()
        {
            OpenRiverside();
            Do("item tabLayoutBidProjectDetail 1");
            // The test name ties the missing Quick View button to this file having no deep zoom
            // link.
            Pick("my_recycler_view", "Project Manual.pdf");
            Assert.DoesNotContain("buttonQuickView", Screen);

            Do("tap buttonDownload", "tap buttonOpenFile");

            // The lazy group stops at the first .pdf, which takes the local path out of the VIEW
            // intent's data URI.
            string path = Regex.Match(Screen, "data=file://(.*?\\.pdf)").Groups[1].Value;
            // The path is built from a downloads folder, the logged-in user's login name, the
            // project title and the file name.
            Assert.EndsWith("/SB Downloads/dana@talritix.com/Riverside Medical Office Building/Project Manual.pdf", path);
            // The length on disk must equal the size the API reports for file key 121 of project
            // 61, which shows the download is complete.
            Assert.Equal(ProjectDA.GetProjectFileByKey("61", "121").ResponseObject.Size, new FileInfo(path).Length);
        }
    }
}
