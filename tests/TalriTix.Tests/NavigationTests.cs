/*
 * Walks the app on a device from login, using the same taps a user makes, and asserts at each step
 * that the expected screen or view text shows. The walk is one long sequence. Each run of backs
 * must land on the screen the next command expects, so changing the depth of one screen shifts
 * every step after it.
 */
using Xunit;

namespace TalriTix.Tests
{
    // Issue 5: every screen of the navigation tree opens, reached the way a user reaches it, without a crash.
    public class NavigationTests : DeviceTest
    {
        /// <summary>
        /// Runs one command and checks that the header line names the activity. The trailing space
        /// keeps InvitationDetailActivity from matching the header of InvitationDetailEditActivity.
        /// </summary>
        void Opens(string activity, string command)
        {
            Assert.Contains("== " + activity + " ", Do(command));
        }

        [Fact]
        public void EveryScreenOpensFromTheStart()
        {
            LogIn();

            Menu("Bidding projects");
            Assert.Contains("txtOwner (TextView): Riverside Health Partners", Pick("recyclerView", "Riverside Medical"));
            Do("item tabLayoutBidProjectDetail 1");
            Assert.Contains("textViewSubHeader (TextView): Drawings", Pick("my_recycler_view", "Drawings"));
            Do("back");
            Assert.Contains("textViewSubHeader (TextView): Bid Set", Pick("my_recycler_view", "Bid Set"));
            Assert.Contains("textViewTitle (TextView): Add to plan room", Do("back", "tap fabInMaster"));
            Do("back");
            Assert.Contains("== FileDetailActivity ", Pick("my_recycler_view", "Project Manual.pdf"));
            Do("tap linearLayoutMasterRightButtons.1");
            Assert.Contains("== PlanRoomExplorerActivity ", Pick("list", "Add to set"));
            Do("back", "back", "item tabLayoutBidProjectDetail 2");
            Assert.Contains("Granite Peak Concrete (Denver) | Bidding", Pick("recyclerView", "Cast-in-Place Concrete"));
            Opens("InvitationToBidActivity", "item recyclerView 0");
            Opens("InvitationDetailActivity", "item recyclerV 0");
            Opens("InvitationDetailEditActivity", "tap textViewPencilButton");
            Opens("InvitationDetailEditAddContactActivity", "tap fabInMaster");
            // The backs unwind the screens opened above before the next pick.
            Do("back", "back", "back");
            Assert.Contains("== InvitationNotesActivity ", Pick("recyclerV", "Notes"));
            Do("back");
            Assert.Contains("== InvitationCommentActivity ", Pick("recyclerV", "comment"));
            Do("back", "back", "back");
            Opens("InvitationCreationActivity", "tap fabInMaster");

            Do("back", "back");
            Menu("Companies A-Z");
            Assert.Contains("== LocationDetailActivity ", Pick("recyclerView", "Granite Peak Concrete (Denver)"));
            Opens("CompanyLocationEditActivity", "tap buttonEditCompanyInfo");
            Do("back");
            Opens("CompanyLocationEditActivity", "tap buttonEditLocation");
            Do("back", "item tabLayoutLocationDetail 1");
            Assert.Contains("== ContactInfoActivity ", Pick("recyclerView", "Maria Lopez"));
            Opens("ContactInfoEditActivity", "tap linearLayoutMasterRightButtons.0");
            // Two backs leave the contact edit and info screens, then tab 2 shows the location's
            // codes.
            Assert.Contains("03 30 00 - Cast-in-Place Concrete", Do("back", "back", "item tabLayoutLocationDetail 2"));
            Do("item tabLayoutLocationDetail 3");
            Opens("CertificationEditActivity", "tap fabInMaster");

            Do("back", "back");
            // Menu also returns the screen text, so the code listing is checked directly.
            Assert.Contains("03 30 00 - Cast-in-Place Concrete", Menu("Companies by code"));
            Assert.Contains("== LocationsListActivity ", Menu("Companies by group"));
            Assert.Contains("== ContactsListActivity ", Menu("Search contacts"));
        }
    }
}
