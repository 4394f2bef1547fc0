/*
 * Drives the app on a device through a location's code and certification screens, then checks the
 * result in the screen text and through the data-access calls. Each string passed to Do names an
 * action and a view id. Do and Screen give back screen text that the asserts search. Every test
 * starts with Tab, which logs in, opens the company list, picks a location and selects a tab, so
 * the tab index decides which list the later commands act on.
 */
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 12, jobs 13, 14a and 14b: a location's trade codes and certifications.
    public class LocationCodeJobTests : DeviceTest
    {
        /// <summary>
        /// First button of the master's right-hand row. It saves on forms, and once rows are
        /// selected it asks to delete them.
        /// </summary>
        const string Save = "tap linearLayoutMasterRightButtons.0";

        /// <summary>
        /// The user is a parameter so a test can log in with other rights. The returned text is the
        /// screen after the tab switch.
        /// </summary>
        string Tab(string companyAndLocation, int tab, string user = "dana@talritix.com")
        {
            Do("type txtUserEmail " + user, "type txtUserPassword bid2026", "tap btnLogin");
            Menu("Companies A-Z");
            Pick("recyclerView", companyAndLocation);
            return Do("item tabLayoutLocationDetail " + tab);
        }

        [Fact]
        public void CodesAreAddedFromTheSearchableDialogAndRemovedAfterConfirming()
        {
            Tab("Granite Peak Concrete (Denver)", 2);
            // Typing in the search box narrows the list, so item 0 is the first match, not the
            // first code overall.
            Do("tap fabInMaster", "type editText_searchToolbar plumb", "item list_view_items 0", "tap custom_button_1");
            Assert.Contains("22 00 00 - Plumbing", Screen);
            Do("tap fabInMaster");
            // Reopening the dialog shows an empty search box, so the earlier filter is not carried
            // over.
            Assert.Contains("editText_searchToolbar (SearchView): \"\"", Screen);
            // Row gives the index of the row holding the text, so the test does not depend on how
            // many rows come before it.
            Assert.Contains("09 91 00 - Painting", Do("item list_view_items " + Row("list_view_items", "Painting"), "tap custom_button_1"));

            // Holding one row starts selection and a plain tap adds a second row. Save then asks
            // before deleting both.
            Do("holditem recyclerView " + Row("recyclerView", "Cast-in-Place"), "item recyclerView " + Row("recyclerView", "Unit Masonry"), Save);
            Assert.Contains("Delete the selected codes?", Screen);
            Assert.DoesNotContain("Unit Masonry", Do("dialog OK"));

            // Afterwards the server keeps codes 18 and 19 for the location, in that order.
            Assert.Equal(new[] { "18", "19" }, LocationDA.GetCompanyLocationDetails("31").ResponseObject.Codes.Select(c => c.codeKey));
        }

        [Fact]
        public void ACertificationIsPickedFromTheSearchableListAndSavedWithItsDetails()
        {
            Tab("Granite Peak Concrete (Colorado Springs)", 3);
            // Here the search runs through the toolbar menu item, and row 1 is counted within the
            // filtered results.
            Do("tap fabInMaster", "menu ToolbarMenuItemIdSearch", "type ToolbarMenuItemIdSearch osha", "item rvListViewWithoutSearchView 1");
            Do("type editTextCertificationAgencyNumberValue OSHA", "type editTextCertificationNumberValue OS-77", "tap textViewExpirationDateValue", "type datePicker 2027-06-30", "dialog OK", Save);
            // The row joins code and name, then agency, number and expiration in month-day-year
            // form.
            Assert.Contains("OSHA30 (OSHA 30-Hour Construction) | OSHA · OS-77 · 06-30-2027", Screen);

            LocationCertification stored = CertificationDA.GetLocationCertifications("32").ResponseObject.Single();
            // One tuple compare covers key, agency, number and the expiration year.
            Assert.Equal(("5", "OSHA", "OS-77", 2027), (stored.certification.certificationKey, stored.Agency, stored.Number, stored.Expiration.Value.Year));
        }

        [Fact]
        public void ACertificationIsEditedFromItsRowAndRemovedAfterConfirming()
        {
            Tab("Bluebird Electric (Boise)", 3);
            Do("item recyclerViewLocationsContacts 0", "type editTextCertificationNumberValue WBE-9000", Save);
            Assert.Contains("WBENC · WBE-9000", Screen);

            Do("holditem recyclerViewLocationsContacts 0", "tap linearLayoutMasterRightButtons.1");
            Assert.Contains("Delete the selected certifications?", Screen);
            // Once the delete is confirmed, the list is empty both on screen and on the server.
            Assert.Contains("recyclerViewLocationsContacts (RecyclerView): 0 items", Do("dialog OK"));
            Assert.Empty(CertificationDA.GetLocationCertifications("34").ResponseObject);
        }

        [Fact]
        public void AddNeedsATickedCodeAndRemovingNeedsTheRuleOrTheLocationsManager()
        {
            // For this user the layout has three tabs, so tab 1 is Codes.
            Assert.Contains("tabLayoutLocationDetail (TabLayout): tab 1 of 3: Info | Codes | Certifications", Tab("Summit Steel Erectors (Salt Lake City)", 1, "sam@talritix.com"));
            // Add stays disabled until a code is ticked. Ticking the same row again disables it
            // once more. The trailing newline keeps the enabled check from matching "Add
            // (disabled)".
            Assert.Contains("custom_button_1 (Button): Add (disabled)", Do("tap fabInMaster"));
            Assert.Contains("custom_button_1 (Button): Add\n", Do("item list_view_items 0"));
            Assert.Contains("custom_button_1 (Button): Add (disabled)", Do("item list_view_items 0"));
            // This user's delete goes through, leaving the server with only code 16.
            Do("back", "holditem recyclerView 1", Save, "dialog OK");
            Assert.Equal(new[] { "16" }, LocationDA.GetCompanyLocationDetails("33").ResponseObject.Codes.Select(c => c.codeKey));

            Do("back");
            Pick("recyclerView", "Granite Peak Concrete (Denver)");
            // At the other location the same user can select a row, but the delete button is not
            // offered.
            Do("item tabLayoutLocationDetail 1", "holditem recyclerView 1");
            Assert.Contains("1   selected", Screen);
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Screen);
        }

        [Fact]
        public void TheCertificationFormOffersWhatTheLocationLacksSavesOnlyAChangeAndBackReturnsToTheList()
        {
            Tab("Granite Peak Concrete (Denver)", 3);
            Do("tap fabInMaster");
            // DBE is not offered in the picker for this location.
            Assert.DoesNotContain("DBE", Screen);
            Do("item rvListViewWithoutSearchView " + Row("rvListViewWithoutSearchView", "SBE"));
            // Save appears only after a field is changed.
            Assert.DoesNotContain("linearLayoutMasterRightButtons.0", Screen);
            Assert.Contains("linearLayoutMasterRightButtons.0", Do("type editTextCertificationNumberValue SBE-1"));

            // Back from the form returns to the picker. The next pick opens with an empty number,
            // so the first entry is not kept.
            Assert.Contains("rvListViewWithoutSearchView (RecyclerView)", Do("back"));
            Do("item rvListViewWithoutSearchView " + Row("rvListViewWithoutSearchView", "MBE"));
            Assert.Contains("editTextCertificationNumberValue (EditText): \"\"", Screen);
        }

        [Fact]
        public void ACodeFoundBySearchCanBeSelected()
        {
            Tab("Granite Peak Concrete (Denver)", 2);
            // A long press selects a row even in the filtered list.
            Assert.Contains("1   selected", Do("menu action_search", "type action_search mason", "holditem recyclerView 1"));
        }

        [Fact]
        public void CodesStayShownWhenTheServerFailsToDeleteOrRefreshThem()
        {
            Tab("Bluebird Electric (Bogota)", 2);
            // Deleting the location on the server while its screen is open makes the following
            // delete and refresh fail. The code stays listed after each failure.
            LocationDA.DeleteCompanyLocation("35");
            Assert.Contains("22 00 00 - Plumbing", Do("holditem recyclerView 1", Save, "dialog OK"));
            Assert.Contains("22 00 00 - Plumbing", Do("tap swipeToRefreshLayout", "tap fabInMaster", "back"));
        }

        [Fact]
        public void ACertificationEditTheServerRefusesKeepsTheFormOpen()
        {
            Tab("Summit Steel Erectors (Salt Lake City)", 3);
            Do("item recyclerViewLocationsContacts 0", "type editTextCertificationNumberValue OSHA-1");
            // Removing the certification on the server before saving makes the save fail, and the
            // form stays open with the typed number.
            CertificationDA.DeleteLocationCertification("312", "33");
            Assert.Contains("editTextCertificationNumberValue (EditText): \"OSHA-1\"", Do(Save));
        }
    }
}
