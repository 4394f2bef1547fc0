/*
 * Exercises the company, location and group data-access calls directly, reading and changing
 * records under fixed keys. Each call returns a response whose ResponseObject holds the data and
 * whose Status reports the outcome, so a failure shows as either a wrong value or an unexpected
 * status. Some tests post, patch or delete, so later reads can depend on which writes have already
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using TalriTix.Core;
using TalriTix.Core.DataAccess;
using Xunit;

namespace TalriTix.Tests
{
    public class CompanyTests : ApiTest
    {
        [Fact]
        public void CompaniesAreListedSearchedAndCheckedForDuplicates()
        {
            // GetCompanies takes the logged-in user's passport key from User.Instance. Contains
            // only requires one listed company with that name; it does not check the order or the
            // count.
            Assert.Contains(CompanyDA.GetCompanies(User.Instance.passportKey).ResponseObject, c => c.companyName == "ProBuild Interiors");
            // Single fails the test if the text search returns zero companies or more than one, so
            // this word must match exactly one company, keyed "22".
            Assert.Equal("22", CompanyDA.GetCompaniesByText("steel").ResponseObject.Single().companyKey);
            // The detail for that same key exposes the company's headquarters location, whose name
            // is checked.
            Assert.Equal("Salt Lake City", CompanyDA.GetCompanyDetail("22").ResponseObject.headquarters.name);
            // The first argument is null, and the city is passed by name. The partial name and
            // city words must narrow the duplicates to exactly one location for Single to pass.
            Assert.Equal("Colorado Springs", CompanyDA.GetDuplicateCompanies(null, "granite", locationPhysicalCity: "springs").ResponseObject.Single().locationName);
        }

        [Fact]
        public void NamelessCompaniesGroupsAndItemsAreIndexedUnderHash()
        {
            // Each builder gets one nameless item and an empty second argument and must return a
            // table whose only key is "#". The default CompanyForList and GeneralItem set no name,
            // while the group's name is an empty string.
            Assert.Equal(new[] { "#" }, CompanyDA.GetCompanyIndexedTable(new List<CompanyForList> { new CompanyForList() }, "").Keys);
            Assert.Equal(new[] { "#" }, CompanyGroupDA.GetCompanyGroupsIndexedTable(new List<CompanyGroup> { new CompanyGroup { name = "" } }, "").Keys);
            // GeneralItem is indexed by a static method on the type itself, not on a data-access
            // class.
            Assert.Equal(new[] { "#" }, GeneralItem.GetGeneralItemIndexedTable(new List<GeneralItem> { new GeneralItem() }, "").Keys);
        }

        [Fact]
        public void ACompanyIsCreatedWithALocationAndGetsAnother()
        {
            // A new CompanyLocationDetails already holds both nested parts, so their setters can
            // be called straight away.
            var details = new CompanyLocationDetails();
            details.companyInformation.SetCompanyName("Canyon Glass");
            details.locationInformation.SetLocationName("Tucson");

            // The returned object is reused, not the local one, so the second post refers to the
            // company that was actually created.
            CompanyLocationDetails created = CompanyDA.PostCompanyWithLocation(details).ResponseObject;
            created.locationInformation.SetLocationName("Flagstaff");
            // Renaming the location and posting again adds a second location to the same company
            // instead of creating a new company.
            CompanyLocationDetails second = CompanyDA.PostCompanyLocation(created).ResponseObject;

            // The first location stays the headquarters, and locations are listed in the order
            // they were created.
            Assert.Equal("Tucson", second.companyInformation.headquarters.name);
            Assert.Equal(new[] { "Tucson", "Flagstaff" }, second.companyInformation.locations.Select(l => l.name));
        }

        [Fact]
        public void APatchChangesTheCompanyAndKeepsItsHeadquarters()
        {
            // The details are fetched by location key, and their companyInformation part is what
            // the patch sends.
            CompanyLocationDetails details = LocationDA.GetCompanyLocationDetails("33").ResponseObject;
            details.companyInformation.SetWebsite("www.summitsteel.example");

            // PatchCompanyDetail returns only the company part, a CompanyInfo, not the whole
            // details object.
            CompanyInfo patched = CompanyDA.PatchCompanyDetail(details).ResponseObject;

            Assert.Equal("www.summitsteel.example", patched.website);
            // The headquarters is checked to show that the patch changed only what was set.
            Assert.Equal("Salt Lake City", patched.headquarters.name);
        }

        [Fact]
        public void ADeletedCompanyTakesItsLocationsAndContactsAlong()
        {
            // Deleting company "23" also removes its dependents. The later reads of location "34"
            // and contact "46" answer ClientError, the status a missing record gets in these
            // tests.
            Assert.Equal(StatusCode.Successful, CompanyDA.DeleteCompany("23").Status);
            Assert.Equal(StatusCode.ClientError, LocationDA.GetCompanyLocationDetails("34").Status);
            Assert.Equal(StatusCode.ClientError, ContactDA.GetContactByKey("46").Status);
        }

        [Fact]
        public void GroupsListTheirLocationsAndAreCreatedChangedAndDeleted()
        {
            // Equal on the projected sequence checks both the names and their order.
            Assert.Equal(new[] { "Colorado Bidders", "Preferred Subcontractors" }, CompanyGroupDA.GetCompanyGroups().ResponseObject.Select(g => g.name));
            Assert.Equal("Colorado Bidders", CompanyGroupDA.GetCompanyGroupDetails("52").ResponseObject.Single().name);
            // Group "52" lists location "32" before "31", so this list is not ordered by key.
            Assert.Equal(new[] { "32", "31" }, CompanyGroupDA.GetCompanyGroupsLocation("52").ResponseObject.Select(l => l.locationKey));

            // The posted group comes back with its new companyGroupKey, which the patch and delete
            // below need.
            CompanyGroup added = CompanyGroupDA.PostCompanyGroup(new CompanyGroup { name = "Roofers" }).ResponseObject;
            added.name = "Roofing";

            Assert.Equal("Roofing", CompanyGroupDA.PatchCompanyGroup(added).ResponseObject.name);
            // Delete takes only the key and reports its outcome through Status.
            Assert.Equal(StatusCode.Successful, CompanyGroupDA.DeleteCompanyGroup(added.companyGroupKey).Status);
        }
    }
}
