/*
 * Checks that the catalogues the edit screens load come back from the server with their seeded
 * contents, mostly by count or by an ordered list of names or keys.
 */
using System.Collections.Generic;
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class LookupTests : ApiTest
    {
        [Fact]
        public void CountriesHoldTheUnitedStatesAndColombiaEachWithItsStates()
        {
            List<Country> countries = CountryDA.GetCountries().ResponseObject;

            // FindCountryByKey searches the list already loaded, so both lookups share one fetch.
            Assert.Equal(("United States", "Colombia"), (CountryDA.FindCountryByKey(countries, "181").name, CountryDA.FindCountryByKey(countries, "32").name));
            Assert.Contains(CountryDA.GetCountryStates("181").ResponseObject, s => s.name == "Colorado");
            Assert.DoesNotContain(CountryDA.GetCountryStates("32").ResponseObject, s => s.name == "Colorado");
        }

        [Fact]
        public void TheEditScreensFindTheirCatalogues()
        {
            // The organization list starts with an empty entry before the three names.
            Assert.Equal(new[] { "", "ABC", "AGC", "NECA" }, OrganizationDA.GetOrganizations().ResponseObject);
            Assert.Equal("Phoenix", InternalOfficeDA.FindOfficeByKey(InternalOfficeDA.GetOffices().ResponseObject, "3").name);
            Assert.Equal(3, QualificationDA.GetQualifications().ResponseObject.Count);
            Assert.Equal(4, TimeZoneDA.GetTimeZones().ResponseObject.Count);
            Assert.Equal(4, ContactDA.GetContactRoles().ResponseObject.Count);
            Assert.Equal(3, ContactDA.GetContactTitles().ResponseObject.Count);
            Assert.Equal(new[] { "Dana", "Sam" }, LocationDA.GetCompanyLocationManagers().ResponseObject.Select(m => m.firstName));
            // The keys are sorted before comparing, so the order the dictionary returns them in
            // does not matter.
            Assert.Equal(new[] { "D", "M", "O", "S", "W" }, CertificationDA.GetCertifications(null, Response.GetSetOptions.Nothing).Dictionary.Keys.OrderBy(k => k));
        }

        [Fact]
        public void InvitationStatusesComeSortedByNameWithTheStatusesEachEnables()
        {
            List<InvitationStatus> statuses = InvitationDA.GetInvitationDetailStatuses().ResponseObject;

            Assert.Equal(new[] { "Bid Received", "Bidding", "Invited", "Not Bidding", "Viewed" }, statuses.Select(s => s.name));
            // For Invited, InvitationStatusEnable lists keys 2, 3 and 4.
            Assert.Equal(new[] { "2", "3", "4" }, statuses.Single(s => s.name == "Invited").InvitationStatusEnable);
        }

        [Fact]
        public void PermissionsFollowTheUsersRules()
        {
            // The can-manage check for 61 answers true in its ResponseObject.
            Assert.True(ZALLENEXPermissionDA.GetPermission_BidProject_CanManage("61").ResponseObject);
        }
    }
}
