/*
 * Calls the location methods of the data-access classes directly against the seeded server:
 * listing, reading details, patching, adding contacts, codes and certifications, and deleting.
 * Tests that write check the effect with a later read. Within a test, each asserted list depends
 * on the earlier calls, as the code batch builds on the single code posted just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class LocationTests : ApiTest
    {
        [Fact]
        public void LocationsAreListedByAlphaByCodeAndByText()
        {
            // The alpha listing returns a dictionary whose keys are compared in the order they
            // come.
            Assert.Equal(new[] { "B", "G", "P", "S" }, LocationDA.GetCompanyLocationsByAlpha().Dictionary.Keys);
            Assert.Equal(new[] { "33" }, LocationDA.GetCompanyLocationsByCode("13").ResponseObject.Select(l => l.locationKey));
            // The lowercase text still finds the location, so this search does not depend on case.
            Assert.Equal("Bluebird Electric", LocationDA.GetCompanyLocationsByText("boise").ResponseObject.Single().companyName);
        }

        [Fact]
        public void ALocationsDetailsHoldItsCompanyManagerContactsCodesAndCertifications()
        {
            CompanyLocationDetails details = LocationDA.GetCompanyLocationDetails("31").ResponseObject;

            Assert.Equal(new[] { "Denver", "Colorado Springs" }, details.companyInformation.locations.Select(l => l.name));
            Assert.Equal("Denver", details.companyInformation.headquarters.name);
            Assert.Equal("Dana Whitfield", details.locationInformation.UserLocationManager.GetFullName());
            Assert.Equal("Colorado", details.locationInformation.PhysicalAddress.state.name);
            Assert.Equal(new[] { "41", "42" }, details.Contacts.Select(c => c.contactKey));
            Assert.Equal(new[] { "11", "12" }, details.Codes.Select(c => c.codeKey));
            Assert.Equal(new DateTime(2026, 12, 31), details.LocationCertifications.Single().Expiration);
            // Comparing the details against their own certification list must report equal.
            Assert.True(details.CertificationsListIsEqualTo(details.LocationCertifications.Select(c => c.certification).ToList()));
            details.LocationLicenses.Add(new LocationLicenses { Number = "C-1234" });
            // A license added after loading survives CopyLocation, so the copy carries the license
            // list.
            Assert.Equal("C-1234", details.CopyLocation().LocationLicenses.Single().Number);
        }

        [Fact]
        public void APatchedLocationKeepsItsNewInformation()
        {
            CompanyLocationDetails details = LocationDA.GetCompanyLocationDetails("32").ResponseObject;
            // Only the phone changes before the patch. The patch response is read to see the
            // stored value.
            details.locationInformation.SetPhone("7195550199");

            Assert.Equal("7195550199", LocationDA.PatchCompanyLocation(details).ResponseObject.locationInformation.phone);
        }

        [Fact]
        public void AContactAddedToALocationIsListedThere()
        {
            var contact = new Contact();
            contact.SetFirstName("Omar");
            contact.SetLastName("Haddad");

            // The new contact's key comes from the post response and is then searched for among
            // the location's contacts.
            string contactKey = LocationDA.PostCompanyLocationContact("34", contact).ResponseObject.contactKey;

            Assert.Contains(LocationDA.GetCompanyLocationContacts("34").ResponseObject, c => c.contactKey == contactKey);
        }

        [Fact]
        public void CodesAreAddedAndRemovedOneByOneAndInBatches()
        {
            Assert.Equal("16", LocationDA.PostCompanyLocationCode("32", "16").ResponseObject.codeKey);
            // The batch returns the location's full code list. It holds 11 from before, 16 posted
            // just above, and both new codes, giving 11, 12, 16, 19.
            List<Code> codes = LocationDA.PostCompanyLocationCodeBatch_New("32", new List<Code> { new Code { codeKey = "12" }, new Code { codeKey = "19" } }).ResponseObject;
            Assert.Equal(new[] { "11", "12", "16", "19" }, codes.Select(c => c.codeKey));

            Assert.Equal(StatusCode.Successful, LocationDA.DeleteCompanyLocationCodeBatch("32", new List<string> { "11", "12" }).Status);
            Assert.Equal(StatusCode.Successful, LocationDA.DeleteCompanyLocationCode("32", "16").Status);
            // After 11, 12 and 16 are removed, only 19 is left.
            Assert.Equal("19", CodeDA.GetCodes(null, "32", Response.GetSetOptions.Nothing).ResponseObject.Single().codeKey);
        }

        [Fact]
        public void CertificationsAreOfferedAddedChangedAndDeleted()
        {
            // With the Complement option, the list for this location leaves out key 3.
            List<Certification> offered = CertificationDA.GetCertifications("34", Response.GetSetOptions.Complement).ResponseObject;
            Assert.DoesNotContain(offered, c => c.certificationKey == "3");
            var certification = new LocationCertification { certification = offered.First(), Expiration = new DateTime(2027, 1, 31) };
            certification.SetNumber("DBE-0001");

            LocationCertification added = LocationDA.PostCompanyLocationCertification(certification, "34").ResponseObject;
            added.SetAgency("Idaho DOT");

            Assert.Equal("Idaho DOT", CertificationDA.PatchLocationCertification(added, "34").ResponseObject.Agency);
            // Deleting 313 leaves only the certification added above, so its number is the only
            // one listed.
            Assert.Equal(StatusCode.Successful, CertificationDA.DeleteLocationCertification("313", "34").Status);
            Assert.Equal(new[] { "DBE-0001" }, CertificationDA.GetLocationCertifications("34").ResponseObject.Select(c => c.Number));
        }

        [Fact]
        public void ADeletedLocationIsGoneWithItsContacts()
        {
            Assert.Equal(StatusCode.Successful, LocationDA.DeleteCompanyLocation("35").Status);
            // Afterwards, both the location's details and its contact 48 are refused as client
            // errors.
            Assert.Equal(StatusCode.ClientError, LocationDA.GetCompanyLocationDetails("35").Status);
            Assert.Equal(StatusCode.ClientError, ContactDA.GetContactByKey("48").Status);
        }
    }
}
