/*
 * Drives the company and location screens through DeviceTest's text commands (Do, Pick, Menu, Row)
 * and checks two things. The first is the text each screen answers, read from Do's result or from
 * Screen. The second is what the TalriTixApi server then holds, read back through LocationDA.
 * Several tests edit or delete seeded companies such as Bluebird Electric and Summit Steel
 * Erectors, so their assertions rest on that seed. The last three tests make their own company
 * with NewCompany, and two of them delete it while its form is open, so the save that follows is
 * refused.
 */
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    // Issue 10, jobs 10a-11c: browse, view, delete, add and edit companies and locations.
    public class CompanyJobTests : DeviceTest
    {
        /// <summary>
        /// The first of the master right buttons; every form in these tests is saved through it,
        /// and the text that Do answers for it is what the assertions then read.
        /// </summary>
        const string Save = "tap linearLayoutMasterRightButtons.0";

        /// <summary>
        /// Finds a location by its list label, "Company (Location)", among all those an empty
        /// search text returns, then reads its details by key. Single throws unless exactly one
        /// location carries that label.
        /// </summary>
        CompanyLocationDetails Stored(string companyAndLocation)
        {
            LocationForList location = LocationDA.GetCompanyLocationsByText("").ResponseObject.Single(l => l.companyName + " (" + l.locationName + ")" == companyAndLocation);
            return LocationDA.GetCompanyLocationDetails(location.locationKey).ResponseObject;
        }

        /// <summary>
        /// Taps the spinner open, then picks the value in listView and answers what Pick answers.
        /// </summary>
        string Choose(string spinner, string value)
        {
            Do("tap " + spinner);
            return Pick("listView", value);
        }

        [Fact]
        public void CompaniesAreListedByAlphaCodeGroupAndSearchAndTheFilterNarrowsThem()
        {
            LogIn();
            Menu("Companies A-Z");
            // With the filter open, typing "gran" must drop Summit Steel Erectors and keep Granite
            // Peak Concrete's Colorado Springs location.
            Do("menu action_filter");
            Assert.DoesNotContain("Summit Steel Erectors", Do("type action_filter gran"));
            Assert.Contains("Granite Peak Concrete (Colorado Springs)", Screen);

            Menu("Companies by code");
            // Picking the Unit Masonry code must list Granite Peak's Denver location but not its
            // Colorado Springs one.
            Assert.DoesNotContain("Colorado Springs", Pick("recyclerView", "Unit Masonry"));
            Assert.Contains("Granite Peak Concrete (Denver)", Screen);
            // Going back shows the code list, where each code reads as number, dash and name.
            Assert.Contains("04 20 00 - Unit Masonry", Do("back"));

            Menu("Companies by group");
            Assert.DoesNotContain("Summit", Pick("recyclerView", "Colorado Bidders"));
            Assert.Contains("Granite Peak Concrete (Colorado Springs)", Screen);

            // The doubled backslash puts the two characters \ and n into the command text, not a
            // line break.
            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu steel\\n");
            // The expected text stops after "Salt Lake" with the parenthesis open, so the rest of
            // the location name is not checked.
            Assert.Contains("Summit Steel Erectors (Salt Lake", Pick("lstMenu", "Companies found: 1"));
            Assert.Contains("Granite Peak Concrete (Denver)", Do("type searchView denver\\n"));
        }

        [Fact]
        public void ALocationShowsItsCompanyItsTabsAndTheCompanysOtherLocations()
        {
            LogIn();
            Menu("Companies A-Z");
            Pick("recyclerView", "Granite Peak Concrete (Denver)");
            // The location screen opens on tab 0 of four; the tab indexes 1 to 3 used below are
            // Contacts, Codes and Certifications, in the order this line lists them.
            Assert.Contains("tabLayoutLocationDetail (TabLayout): tab 0 of 4: Info | Contacts | Codes | Certifications", Screen);
            Assert.Contains("textViewContractLimitValue (TextView): $5,000,000", Screen);
            Assert.Contains("textViewSharedOfficesValue (TextView): Salt Lake City", Screen);
            // Tapping the web site and phone values answers a VIEW intent, with an http URI and a
            // tel URI of bare digits.
            Assert.Contains("intent: android.intent.action.VIEW data=http://granitepeakconcrete.com", Do("tap textViewWebSiteValue"));
            Assert.Contains("intent: android.intent.action.VIEW data=tel:3035550100", Do("tap textViewPhoneValue"));
            Assert.Contains("Maria Lopez", Do("item tabLayoutLocationDetail 1"));
            Assert.Contains("04 20 00 - Unit Masonry", Do("item tabLayoutLocationDetail 2"));
            Assert.Contains("Colorado DOT · DBE-4411", Do("item tabLayoutLocationDetail 3"));

            Do("item tabLayoutLocationDetail 0");
            // Choosing the company's Colorado Springs location must change the shown phone and, on
            // the Contacts tab, the contacts.
            Choose("linearLayoutSpinnerLocation", "Colorado Springs");
            Assert.Contains("textViewPhoneValue (TextView): 7195550120", Screen);
            Assert.Contains("Alicia Chen", Do("item tabLayoutLocationDetail 1"));

            Do("back");
            // ProBuild Interiors is a public company: its screen shows the notice and has neither
            // the edit company nor the add location button, and its Codes tab has no floating
            // button.
            Pick("recyclerView", "ProBuild Interiors (Phoenix)");
            Assert.Contains("This is a public company and can't be edited.", Screen);
            Assert.DoesNotContain("buttonEditCompanyInfo", Screen);
            Assert.DoesNotContain("buttonAddLocation", Screen);
            Assert.DoesNotContain("fabInMaster", Do("item tabLayoutLocationDetail 2"));
        }

        [Fact]
        public void ALocationAndACompanyAreDeletedAfterTheirConfirmDialogs()
        {
            LogIn();
            Menu("Companies A-Z");
            // Long-presses the Bogota row found by Row and chooses Delete; OK on the confirm
            // dialog must then remove the row from the list.
            Do("holditem recyclerView " + Row("recyclerView", "Bluebird Electric (Bogota)"), "dialog Delete");
            Assert.Contains("Are you sure you want to delete this location?", Screen);
            Assert.DoesNotContain("(Bogota)", Do("dialog OK"));

            Pick("recyclerView", "Bluebird Electric (Boise)");
            // Deleting the company from its Boise location must remove every Bluebird row, after
            // which the details of location 34 come back as a client error.
            Do("tap buttonDeleteCompanyInfo");
            Assert.Contains("Are you sure you want to delete this company?", Screen);
            Assert.DoesNotContain("Bluebird", Do("dialog OK"));
            Assert.Equal(StatusCode.ClientError, LocationDA.GetCompanyLocationDetails("34").Status);
        }

        [Fact]
        public void ACompanyIsAddedWithItsFirstLocationWhichOpensAndGetsAnEmptyFormForAnother()
        {
            LogIn();
            Menu("Companies A-Z");
            // Saving a new company with a name and a web site goes straight on to the form for its
            // first location.
            Do("tap floatingButton", "type EditText_Company_Name_title Canyon Glass", "type EditText_Company_Website www.canyonglass.example", Save);
            Assert.Contains("Add location for Canyon Glass", Screen);
            // Field 1 is the location name and field 4 the phone; the ten digits typed here are
            // expected back as "(520) 555-0100" at the end of the test.
            Do("type textView_HRLocation_TitleHeaderValue_1 Tucson", "type textView_HRLocation_TitleHeaderValue_4 5205550100");
            Choose("linearLayout_HRLocation_TitleHeaderValueManagedBy_SpinnerContainer", "Sam Ortiz");
            Choose("linearLayout_HRLocation_TitleHeaderValueInternalOffice_SpinnerContainer", "Phoenix");
            // Field 3 opens the shared offices dialog; Denver is picked there and button_Custom_1
            // is tapped, which must leave Denver as the single shared office.
            Do("tap textView_HRLocation_TitleHeaderValue_3");
            Pick("listView_Custom_Items", "Denver");
            Do("tap button_Custom_1");
            // Typing nine digits into field 6 and tapping the add icon adds a DUNS number, stored
            // as "12-345-6789".
            Do("type textView_HRLocation_TitleHeaderValue_6 123456789", "tap textView_HRLocation_TitleHeaderValueAddDUN_IconData");
            Choose("linearLayout_HRLocation_StateValueContainer", "Arizona");
            Do("type textView_HRLocation_AddressTitleHeaderValue_1 1 S Church Ave", Save);
            Assert.Contains("textViewMasterTitle (TextView): Canyon Glass (Tucson)", Screen);
            // The newline right after the label means the organization is shown with no value.
            Assert.Contains("textViewOrganizationValue (TextView)\n", Screen);

            // The form for a second location must start empty, with no DUNS numbers and the
            // manager spinner on its prompt; a name alone is enough to save it.
            Do("tap buttonAddLocation");
            Assert.Contains("listView_HRLocation_DUNList (ListView): 0 items", Screen);
            Assert.Contains("SpinnerIconOpen (TextView): Select manager", Screen);
            Assert.Contains("textViewMasterTitle (TextView): Canyon Glass (Flagstaff)", Do("type textView_HRLocation_TitleHeaderValue_1 Flagstaff", Save));

            LocationInfo tucson = Stored("Canyon Glass (Tucson)").locationInformation;
            // Both locations belong to the new company and are expected as Tucson, then Flagstaff.
            Assert.Equal(new[] { "Tucson", "Flagstaff" }, Stored("Canyon Glass (Flagstaff)").companyInformation.locations.Select(l => l.name));
            Assert.Equal(("(520) 555-0100", "Sam Ortiz", "Phoenix", "Denver"), (tucson.phone, tucson.UserLocationManager.GetFullName(), tucson.internalOffice.name, tucson.sharedOffices.Single().name));
            Assert.Equal(("12-345-6789", "Arizona", "1 S Church Ave"), (tucson.duns.Single(), tucson.PhysicalAddress.state.name, tucson.PhysicalAddress.address1));
        }

        [Fact]
        public void ACompanysEditedFieldsAreStoredAndShown()
        {
            LogIn();
            Menu("Companies A-Z");
            Pick("recyclerView", "Summit Steel Erectors");
            Do("tap buttonEditCompanyInfo", "type EditText_Company_Website www.summitsteel.example", "tap CheckBox_OutOfBusiness");
            Choose("linearLayout_spinner_org_edit_company", "AGC");
            Choose("linearLayout_spinner_quali_edit_company", "Prequalified");
            // The date is typed as year-month-day and must show as month-day-year, 03-15-2027.
            Do("tap TextView_ExpirationDate_value", "type datePicker 2027-03-15", "dialog OK");
            // The contract limit 9500000 shows as $9,500,000 but is stored as typed; the FEIN
            // 871112222 is stored with a dash after its second digit, as 87-1112222.
            Do("type editText_edit_location_company_edit_contract_limit 9500000", "type editText_edit_location_company_edit_fein 871112222", Save);
            Assert.Contains("textViewContractLimitValue (TextView): $9,500,000", Screen);
            Assert.Contains("textViewExpirationDateValue (TextView): 03-15-2027", Screen);

            CompanyInfo company = LocationDA.GetCompanyLocationDetails("33").ResponseObject.companyInformation;
            Assert.Equal(("www.summitsteel.example", true, "AGC", "Prequalified"), (company.website, company.outOfBusiness, company.organization, company.qualification.name));
            Assert.Equal(("9500000", "87-1112222"), (company.contractLimit, company.fein));
        }

        [Fact]
        public void ALocationsEditedFieldsAndListsAreStoredAndShown()
        {
            LogIn();
            Menu("Companies A-Z");
            // Reaches the edit form through the row's long-press dialog, not through the location
            // screen.
            Do("holditem recyclerView " + Row("recyclerView", "Summit Steel Erectors (Salt Lake City)"), "dialog Edit");
            // Field 5 is the fax, stored as "(801) 555-0199"; the new name makes the list row read
            // "Summit Steel Erectors (Salt Lake)".
            Do("type textView_HRLocation_TitleHeaderValue_1 Salt Lake", "type textView_HRLocation_TitleHeaderValue_5 8015550199");
            // Removes the first DUNS number and adds 111222333, which must end up as the only one,
            // 11-122-2333.
            Do("tap listView_HRLocation_DUNList[0].TV_DUNSDeleteButton", "type textView_HRLocation_TitleHeaderValue_6 111222333", "tap textView_HRLocation_TitleHeaderValueAddDUN_IconData");
            // Tapping item 0 in the shared offices dialog must leave three shared offices.
            Do("tap textView_HRLocation_TitleHeaderValue_3", "item listView_Custom_Items 0", "tap button_Custom_1");
            Assert.Contains("Summit Steel Erectors (Salt Lake)", Do(Save));

            Pick("recyclerView", "Summit Steel Erectors (Salt Lake)");
            Assert.Contains("textViewDUNSValue (TextView): 11-122-2333", Screen);
            LocationInfo stored = LocationDA.GetCompanyLocationDetails("33").ResponseObject.locationInformation;
            Assert.Equal(("(801) 555-0199", "11-122-2333", 3), (stored.fax, stored.duns.Single(), stored.sharedOffices.Count));
        }

        [Fact]
        public void ACompanyAndALocationNeedANameAndTheWebsiteAnAddress()
        {
            // ValidAllData answers the message of missing fields, or null when nothing is missing;
            // a name of one space counts as missing.
            Assert.Equal("Required fields: Company name.", CompanyInfo.ValidAllData(new CompanyInfo { name = " " }));
            Assert.Equal("Required fields: Location name.", LocationInfo.ValidAllData(new LocationInfo()));
            Assert.Null(CompanyInfo.ValidAllData(new CompanyInfo { name = "Canyon Glass" }));

            LogIn();
            Menu("Companies A-Z");
            // A web site with a space fails the address check: an Alert dialog shows, and OK
            // leaves the Add company form open.
            Do("tap floatingButton", "type EditText_Company_Name_title Canyon Glass", "type EditText_Company_Website canyon glass", Save);
            Assert.Contains("-- dialog \"Alert\": Please check the website address.", Screen);
            Assert.Contains("Add company", Do("dialog OK"));
        }

        [Fact]
        public void TheDuplicatesBannerLeadsToANewLocationOfThatCompanyWhoseDunsAreFilledAndUnique()
        {
            LogIn();
            Menu("Companies A-Z");
            // Typing "granite" as the name shows the potential duplicate banner. Picking Granite
            // Peak Concrete from the list its view button opens turns the form into a new location
            // of that company.
            Do("tap floatingButton", "type EditText_Company_Name_title granite", "type EditText_Company_Website x");
            Assert.Contains("TextViewPotentialDuplicate (TextView): Potential duplicate", Screen);
            Do("tap buttonView");
            Pick("custom_list_view", "Granite Peak Concrete");
            Assert.Contains("Add location for Granite Peak Concrete", Screen);

            // Adding a DUNS number while the field is empty is refused with a toast.
            Assert.Contains("toast: The DUNS number is not valid.", Do("tap textView_HRLocation_TitleHeaderValueAddDUN_IconData"));
            // The same nine digits are added twice: the first goes into the list and the second
            // gets the same toast, so the list keeps one number.
            Do("type textView_HRLocation_TitleHeaderValue_6 987654321", "tap textView_HRLocation_TitleHeaderValueAddDUN_IconData");
            Do("type textView_HRLocation_TitleHeaderValue_6 987654321", "tap textView_HRLocation_TitleHeaderValueAddDUN_IconData");
            Assert.Contains("toast: The DUNS number is not valid.", Screen);
            Assert.Contains("listView_HRLocation_DUNList (ListView): 1 items", Screen);
            Assert.Contains("Granite Peak Concrete (Pueblo)", Do("type textView_HRLocation_TitleHeaderValue_1 Pueblo", Save));

            Assert.Equal("98-765-4321", Stored("Granite Peak Concrete (Pueblo)").locationInformation.duns.Single());
        }

        // A company with one location in Arizona, for one test alone.
        string NewCompany(string name)
        {
            // Builds the company through Core's CompanyDA instead of the screens, with state key 3
            // for Arizona, and answers the stored company's key so the test can delete it.
            var details = new CompanyLocationDetails();
            details.companyInformation.SetCompanyName(name);
            details.locationInformation.SetLocationName("Tempe");
            details.locationInformation.PhysicalAddress.state = new State { stateKey = "3", name = "Arizona" };
            return TalriTix.Core.DataAccess.CompanyDA.PostCompanyWithLocation(details).ResponseObject.companyInformation.companyKey;
        }

        [Fact]
        public void ACompanyEditTheServerRefusesKeepsTheFormOpen()
        {
            LogIn();
            string company = NewCompany("Mesa Drywall");
            Menu("Companies A-Z");
            Pick("recyclerView", "Mesa Drywall (Tempe)");
            Do("tap buttonEditCompanyInfo", "type EditText_Company_Website www.mesadrywall.example");
            // Deletes the company behind the open edit form, so the server refuses the save; the
            // form must stay open with the typed web site.
            TalriTix.Core.DataAccess.CompanyDA.DeleteCompany(company);
            Assert.Contains("EditText_Company_Website (EditText): \"www.mesadrywall.example\"", Do(Save));
        }

        [Fact]
        public void ALocationEditTheServerRefusesKeepsTheFormOpen()
        {
            LogIn();
            string company = NewCompany("Yuma Roofing");
            Menu("Companies A-Z");
            Do("holditem recyclerView " + Row("recyclerView", "Yuma Roofing (Tempe)"), "dialog Edit", "type textView_HRLocation_TitleHeaderValue_1 Mesa");
            // As in the test above, but for the location form: the typed name Mesa must still be
            // in its field after the refused save.
            TalriTix.Core.DataAccess.CompanyDA.DeleteCompany(company);
            Assert.Contains("textView_HRLocation_TitleHeaderValue_1 (EditText): \"Mesa\"", Do(Save));
        }

        [Fact]
        public void ALocationMovedToAnotherCountryDropsTheOldCountrysState()
        {
            LogIn();
            NewCompany("Tempe Tile");
            Menu("Companies A-Z");
            Do("holditem recyclerView " + Row("recyclerView", "Tempe Tile (Tempe)"), "dialog Edit");
            // Canada is chosen while the stored state is Arizona; after the save the stored state
            // must be another one or none, which the null-conditional read allows.
            Choose("linearLayout_HRLocation_CountryValueContainer", "Canada");
            Do(Save);
            Assert.NotEqual("Arizona", Stored("Tempe Tile (Tempe)").locationInformation.PhysicalAddress.state?.name);
        }
    }
}
