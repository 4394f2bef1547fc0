/*
 * Drives the app through the DeviceTest helpers to find, open, add, edit and delete contacts, then
 * checks the stored results through data-access calls. Each test logs in first. Search and
 * LocationTab are the two ways in: the drawer's contact search, and the contacts tab of a location
 * picked from the A-Z list. Do returns the screen text after its last command, and assertions
 * match fragments of it, including the intents handed to other apps.
 */
using System.Linq;
using Newtonsoft.Json;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 11, jobs 12a-12d: find, view, add, edit and delete contacts.
    public class ContactJobTests : DeviceTest
    {
        /// <summary>
        /// On the editor the first right-hand master button saves. On a contact card the same
        /// control opens the editor, so what it does depends on the screen shown.
        /// </summary>
        const string Save = "tap linearLayoutMasterRightButtons.0";

        /// <summary>
        /// The text goes into searchView with a trailing escaped newline, so the search runs
        /// without a separate tap, and the result screen is returned.
        /// </summary>
        string Search(string text)
        {
            Menu("Search contacts");
            return Do("type searchView " + text + "\\n");
        }

        /// <summary>
        /// Picks the company-location row from the A-Z list, then switches the location detail's
        /// tab layout to index 1, the tab these tests use for the location's contacts.
        /// </summary>
        string LocationTab(string companyAndLocation)
        {
            Menu("Companies A-Z");
            Pick("recyclerView", companyAndLocation);
            return Do("item tabLayoutLocationDetail 1");
        }

        [Fact]
        public void AFoundContactsRowAndCardShowItsDetailsAndHandActionsToOtherApps()
        {
            LogIn();
            Search("lopez");
            // The three parts of the first result row each start a different intent: the left icon
            // dials, the info text opens messaging, and the arrow starts an email.
            Assert.Contains("data=tel:3035550188", Do("tap recyclerView[1].tvLeftIcon"));
            Assert.Contains("data=sms:3035550188", Do("tap recyclerView[1].tvItemInfo"));
            Assert.Contains("EMAIL=[maria@granitepeakconcrete.com]", Do("tap recyclerView[1].rightArrow"));

            // Opening row 1 shows the contact card, whose header gives the company and location in
            // lower case.
            Do("item recyclerView 1");
            Assert.Contains("textViewCompanyLocationHeader (TextView): granite peak concrete (denver)", Screen);
            Assert.Contains("textViewContactInfoRight2_Value (TextView): Chief Estimator", Screen);
            // textViewArrowRight pages through the card. The same field id holds a different value
            // on each page, and a third page shows the icon text.
            Assert.Contains("textViewContactInfoRight2_Value (TextView): (UTC-07:00) Mountain Time", Do("tap textViewArrowRight"));
            Assert.Contains("textViewGeneralOrUpdateIcon (TextView): \\uE02E", Do("tap textViewArrowRight"));
            // The office phone keeps its extension after "x" in the dial data.
            Assert.Contains("data=tel:3035550102x14", Do("tap textViewPhoneValue"));
            // Saving to the phone's contacts sends the mobile number with the Mobile phone type.
            Assert.Contains("phone=3035550188; phone_type=Mobile", Do("tap buttonSaveContact"));
        }

        [Fact]
        public void AContactIsAddedAtAChosenLocationOrFromALocationsTab()
        {
            LogIn();
            Search("haddad");
            // From search, the add form needs a location first, chosen through
            // buttonChooseLocation and a pick from the list that opens.
            Do("tap fabInMaster", "tap buttonChooseLocation");
            Pick("recyclerView", "Bluebird Electric (Boise)");
            Do("type editTextContactFirstNameValue Omar", "type editTextContactLastNameValue Haddad", "type editTextContactEmailValue omar@bluebird.example", Save);
            // After the save the new contact's card is shown, and back returns to a list that
            // includes the new name.
            Assert.Contains("textViewCompanyLocationHeader (TextView): bluebird electric (boise)", Screen);
            Assert.Contains("Omar Haddad", Do("back"));

            LocationTab("Granite Peak Concrete (Denver)");
            // Added from a location tab, the form already has its location, so no chooser tap is
            // needed. The phone is filled from the location, as the API check below shows it was
            // stored.
            Do("tap fabInMaster", "type editTextContactFirstNameValue Ana", "type editTextContactLastNameValue Ruiz", Save);
            Assert.Contains("textViewPhoneValue (TextView): 3035550100", Screen);
            Assert.Contains("Ana Ruiz", Do("back"));

            // Keys "34" and "31" are the two locations used on screen. Single fails if the new
            // last name appears zero times or more than once.
            Assert.Equal("omar@bluebird.example", LocationDA.GetCompanyLocationContacts("34").ResponseObject.Single(c => c.lastName == "Haddad").email);
            Assert.Equal("3035550100", LocationDA.GetCompanyLocationContacts("31").ResponseObject.Single(c => c.lastName == "Ruiz").phone);
        }

        [Fact]
        public void AnEditFromTheCardOrFromALocationsTabShowsOnTheCard()
        {
            LogIn();
            Search("chen");
            // Row 1 opens the card, the first right button opens the editor, and Save stores the
            // new title.
            Do("item recyclerView 1", "tap linearLayoutMasterRightButtons.0", "type editTextContactCompanyTitleValue Senior Estimator", Save);
            Assert.Contains("textViewContactInfoRight2_Value (TextView): Senior Estimator", Screen);

            Do("back");
            LocationTab("Bluebird Electric (Boise)");
            // On a location tab, a long press on the row (holditem) followed by the first right
            // button opens the editor for that contact.
            Do("holditem recyclerView " + Row("recyclerView", "Nina Brooks"), "tap linearLayoutMasterRightButtons.0", "tap checkBoxPrequalRecipient", Save);
            // The prequal icon is on the third card page, two arrow taps away.
            Assert.Contains("textViewPrequalRecipientIcon (TextView): \\uE02E", Do("tap textViewArrowRight", "tap textViewArrowRight"));

            // Keys "43" and "47" are the two contacts edited above.
            Assert.Equal("Senior Estimator", ContactDA.GetContactByKey("43").ResponseObject.title);
            Assert.True(ContactDA.GetContactByKey("47").ResponseObject.prequalRecipient);
        }

        [Fact]
        public void ContactsAreDeletedFromTheirCardOrSeveralFromALocationsTabAfterConfirming()
        {
            LogIn();
            Search("gomez");
            // On a card the second right button deletes, and it asks for confirmation before doing
            // so.
            Do("item recyclerView 1", "tap linearLayoutMasterRightButtons.1");
            Assert.Contains("Are you sure you want to delete this contact?", Screen);
            Do("dialog OK");
            // After the delete the search list is empty and the screen shows no error text.
            Assert.Contains("recyclerView (RecyclerView): 0 items", Screen);
            Assert.DoesNotContain("Error", Screen);

            LocationTab("Summit Steel Erectors (Salt Lake City)");
            // A long press starts selection on row 1, a plain tap adds row 3, and the first right
            // button deletes both after a single confirmation.
            Do("holditem recyclerView 1", "item recyclerView 3", "tap linearLayoutMasterRightButtons.0");
            Assert.Contains("Delete the selected contacts?", Screen);
            Assert.Contains("recyclerView (RecyclerView): 0 items", Do("dialog OK"));

            Assert.Equal(StatusCode.ClientError, ContactDA.GetContactByKey("48").Status);
            // With every contact of location "33" gone, the list call reports
            // EmptyResponseException rather than an empty success.
            Assert.Equal(StatusCode.EmptyResponseException, LocationDA.GetCompanyLocationContacts("33").Status);
        }

        [Fact]
        public void AContactNeedsALocationBothNamesAndAValidEmail()
        {
            LogIn();
            Search("x");
            // Saving before a location is chosen stops at a Validation dialog, so the location
            // check comes before the name checks.
            Do("tap fabInMaster", "type editTextContactFirstNameValue Omar", Save);
            Assert.Contains("-- dialog \"Validation\": Choose location", Screen);
            Do("dialog OK", "tap buttonChooseLocation");
            Pick("recyclerView", "Bluebird Electric (Boise)");
            Do("type editTextContactFirstNameValue Omar", Save);
            // A missing last name is reported in a list of required fields.
            Assert.Contains("Required fields: Last name.", Screen);
            Do("dialog OK", "type editTextContactLastNameValue Haddad", "type editTextContactEmailValue omar@", Save);
            Assert.Contains("Please enter a valid email.", Screen);
            // ValidAllData returns null for a stored valid contact, meaning there is no message to
            // show.
            Assert.Null(Contact.ValidAllData(ContactDA.GetContactByKey("41").ResponseObject));
        }

        [Fact]
        public void EachWayIntoTheEditorOpensTheFormItsNameSays()
        {
            LogIn();
            Search("becker");
            // The add form opened from search shows the location chooser and an empty phone field.
            Assert.Contains("buttonChooseLocation (Button): Choose location", Do("tap fabInMaster"));
            Assert.Contains("editTextContactPhoneValue (EditText): \"\"", Screen);
            Do("back");

            LocationTab("Granite Peak Concrete (Denver)");
            Do("tap fabInMaster");
            Assert.DoesNotContain("buttonChooseLocation", Screen);
            // Opened from a location tab, the form has no chooser, and the fax is filled in from
            // the location.
            Assert.Contains("editTextContactFaxValue (EditText): \"3035550101\"", Screen);

            Do("back");
            // The row is found by name on the tab's list. Its edit form has its own title and no
            // chooser.
            Pick("recyclerView", "Tom J Becker");
            Do("tap linearLayoutMasterRightButtons.0");
            Assert.Contains("textViewMasterTitle (TextView): Edit contact", Screen);
            Assert.DoesNotContain("buttonChooseLocation", Screen);
            Do("type editTextContactFirstNameValue Thomas", Save);
            // The renamed contact is found by its new first name and keeps its key.
            Assert.Equal("42", ContactDA.GetContactsByText("thomas").ResponseObject.Single().contactKey);
        }

        [Fact]
        public void ACardWithoutATimeZoneShowsNoneCallsOnceAfterAnEditAndAFailedSaveKeepsTheForm()
        {
            LogIn();
            // The contact is created through the API with timeZone null, so the card has no zone
            // to show. Its key is kept for the delete below.
            string key = LocationDA.PostCompanyLocationContact("31", JsonConvert.DeserializeObject<Contact>("{firstName:'Zoe',lastName:'Notz',title:'Site Lead',mobile:'3035550198',timeZone:null}")).ResponseObject.contactKey;
            Search("notz");
            Do("item recyclerView 1");
            // On the second page the field that held the title shows the time zone instead, so
            // with no zone the page must not still show the title.
            Assert.DoesNotContain("Site Lead", Do("tap textViewArrowRight"));
            Do("tap linearLayoutMasterRightButtons.0", "type editTextContactCompanyTitleValue Site Manager", Save);
            // Splitting on "data=tel:" gives two parts only when the screen holds exactly one dial
            // intent. This shows that a tap made after an edit fires one call.
            Assert.Equal(2, Do("tap textViewMobileValue").Split("data=tel:").Length);
            Do("tap linearLayoutMasterRightButtons.0", "type editTextContactCompanyTitleValue Site Boss");
            // The contact is deleted behind the open editor, so the save fails. A toast reports it
            // and the form keeps the typed title.
            ContactDA.DeleteContact(key);
            Assert.Contains("toast: Request failed", Do(Save));
            Assert.Contains("editTextContactCompanyTitleValue (EditText): \"Site Boss\"", Screen);
        }
    }
}
